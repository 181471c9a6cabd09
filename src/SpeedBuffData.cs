/// <summary>
/// Holds a timed game-speed buff. SetBuff stores the speed and an end time in ticks, 1200 seconds
/// ahead by default, applies the matching Time.timeScale for speed 2 or 3, and saves. Update
/// reapplies that scale while the buff is active. Once GameManager.Now passes finishTime, Update
/// restores normal speed, sets finishTime to 0 and saves once. Any other speed value leaves
/// timeScale unchanged.
/// </summary>
public class SpeedBuffData
{
    public long finishTime;
    public int speed;
    private readonly int duration = 1200;

    public void SetBuff(int value)
    {
        SetBuff(value, duration);
    }
    
    public void SetBuff(int value, int seconds)
    {
        speed = value;
        finishTime = GameManager.Now.AddSeconds(seconds).Ticks;
        
        if(speed == 2) {
            UnityEngine.Time.timeScale = GameManager.GAME_SPEED_2X;
        } else if(speed == 3) {
            UnityEngine.Time.timeScale = GameManager.GAME_SPEED_3X;
        }
        
        GameObjectSingleton<DataManager>.Instance.SaveBuffData();
    }

    public void Update(float t)
    {
        if(finishTime > 0) {
            if(GameManager.Now.Ticks > finishTime) {
                finishTime = 0;
                UnityEngine.Time.timeScale = GameManager.GAME_SPEED_NORMAL;
                
                GameObjectSingleton<DataManager>.Instance.SaveBuffData();
            } else {
                if(speed == 2) {
                    UnityEngine.Time.timeScale = GameManager.GAME_SPEED_2X;
                } else if(speed == 3) {
                    UnityEngine.Time.timeScale = GameManager.GAME_SPEED_3X;
                }
            }
        }
    }
}
