/*
 * Delivers a delayed ranged hit. ShootToTarget stores the target transform and the hit callback,
 * then starts one coroutine chosen by shootType. ARC flies a projectile along a quadratic curve
 * and LINE flies it straight; both re-aim at the target each frame and invoke onHit on arrival.
 * They then play an optional SpineProjectile damage animation and destroy the projectile. BULLET
 * spawns nothing and fires the callback after one frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class ShootAttack : MonoBehaviour
{
    [SerializeField]
    private ShootType shootType = ShootType.ARC;
    [SerializeField]
    private float shootPosY = 2;

    [SerializeField]
    private GameObject prefab;

    /// <summary>
    /// These are shared by all running coroutines. A new ShootToTarget before an earlier shot lands
    /// replaces them, so the earlier shot then aims at and reports through the newer values.
    /// </summary>
    private Transform target;
    private UnityAction onHit;
    
    Vector2[] arcPoints;
    Vector2 prevPosition;
    
    public void ShootToTarget(Transform target, UnityAction onHit)
    {
        this.target = target;
        this.onHit = onHit;
        this.Init();
    }

    public float ShootPosY { get { return shootPosY; } }

    private void Init()
    {
        arcPoints = new Vector2[3];

        if (shootType == ShootType.ARC)
        {
            // Example: shooter at (0,0), target at (8,0) and shootPosY 2 give the points (0,2),
            // (4,4) and (8,0.5). The control point rises by a quarter of the horizontal gap, so
            // longer shots arc higher.
            arcPoints[0] = (Vector2) transform.position + Vector2.up * shootPosY;
            var centerx = transform.position.x + (target.transform.position.x-transform.position.x)/2;
            var centery = transform.position.y + (target.transform.position.y-transform.position.y)/2;
            arcPoints[1] = new Vector2(centerx, centery + Mathf.Abs((target.transform.position.x-transform.position.x)/4)) + Vector2.up * shootPosY;
            arcPoints[2] = (Vector2) target.transform.position + Vector2.up * 0.5f;

            StartCoroutine(ShootArc());
        }
        else if (shootType == ShootType.LINE)
        {
            StartCoroutine(ShootLine());
        }
        else if (shootType == ShootType.BULLET)
        {
            StartCoroutine(ShootBullet());
        }
    }
    
    IEnumerator ShootBullet()
    {
        yield return new WaitForEndOfFrame();

        onHit.Invoke();
    }

    IEnumerator ShootArc()
    {
        float accumulate = 0;
        // Duration is the start-to-end distance divided by 10, about 10 units per second, and it
        // is not recomputed when the target moves. If the start and end coincide, 0/0 gives NaN,
        // the loop is skipped and the hit is immediate.
        float duration = Vector2.Distance(arcPoints[0], arcPoints[2]) / 10;
        float t = accumulate / duration;

        var projectile = InstantiateProjectile();
        var spineProjectile = projectile.GetComponent<SpineProjectile>();

        if (spineProjectile != null)
            spineProjectile.Init();
        
        var dir = arcPoints[1] - arcPoints[0];
        projectile.transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
        prevPosition = projectile.transform.position;
        
        while (t < 1)
        {
            accumulate += Time.deltaTime;
            t = accumulate / duration;

            // Unity reports a destroyed Transform as null, so the end point then stays at the
            // target's last known position.
            if (target != null)
                arcPoints[2] = (Vector2) target.transform.position + Vector2.up * 0.5f;
            // Two nested lerps trace a quadratic Bézier curve. Vector2.Lerp clamps t, so the last
            // frame lands exactly on the end point.
            var start = Vector2.Lerp(arcPoints[0], arcPoints[1], t);
            var end = Vector2.Lerp(arcPoints[1], arcPoints[2], t);
            projectile.transform.position = Vector2.Lerp(start, end, t);
            dir = (Vector2) projectile.transform.position - prevPosition;
            var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            // The sprite turns toward the direction of travel at a rate of 20 × deltaTime.
            // prevPosition only advances when an angle was computed.
            if (angle != 0)
            {
                projectile.transform.rotation = Quaternion.Slerp(projectile.transform.rotation, 
                    Quaternion.Euler(0, 0, angle), 
                    20 * Time.deltaTime);
                prevPosition = projectile.transform.position;
            }

            yield return new WaitForEndOfFrame();
        }

        onHit.Invoke();
        
        if(spineProjectile != null)
        {
            yield return StartCoroutine(spineProjectile.PlayDamage());
        }
        Destroy(projectile);
    }

    IEnumerator ShootLine()
    {
        var start = (Vector2) transform.position + Vector2.up * shootPosY;
        var end = (Vector2)target.transform.position + Vector2.up * 0.5f;
        float accumulate = 0;
        float duration = Vector2.Distance(start, end) / 10;
        float t = accumulate / duration;

        var projectile = InstantiateProjectile();
        var spineProjectile = projectile.GetComponent<SpineProjectile>();

        if(spineProjectile != null)
        {
            spineProjectile.Init();
        }

        while (t < 1)
        {
            accumulate += Time.deltaTime;
            t = accumulate / duration;

            if (target != null)
                end = (Vector2) target.transform.position + Vector2.up * 0.5f;
            // Unclamped, so on the last frame, where t is slightly above 1, the projectile can
            // pass the end point a little.
            projectile.transform.position = Vector2.LerpUnclamped(start, end, t);

            yield return new WaitForEndOfFrame();
        }

        onHit.Invoke();

        if(spineProjectile != null)
        {
            yield return StartCoroutine(spineProjectile.PlayDamage());
        }
        DestroyImmediate(projectile);
    }

    GameObject InstantiateProjectile()
    {
        // Parented under ThemeManager rather than the shooter, so the projectile does not follow
        // the shooter's transform.
        var projectile = Instantiate(prefab);
        projectile.transform.SetParent(ThemeManager.Instance.transform);
        projectile.transform.localScale = Vector3.one;
        projectile.transform.position = arcPoints[0];

        return projectile;
    }
}
