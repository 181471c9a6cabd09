/*
 * On start, adds a UEListContainer to the scroll content and initialises it with the prefab, the
 * ScrollRect and a callback. The callback labels each item with its one-based index padded to
 * three digits, so index 4 becomes "INDEX : 005".
 */
using UnityEngine;
using UnityEngine.UI;

public class UEExampleListHandler : MonoBehaviour
{
    [SerializeField] private GameObject itemPrefab;
    
    private void Start()
    {
        ScrollRect scroll = GetComponent<ScrollRect>();
        
        // 동일한 itemPrefab을 갖는 List 데이터를 초기화합니다.
        scroll.content.gameObject.AddComponent<UEListContainer>().InitListData(
          itemPrefab, 
          200, 
          1, 
          10, 
          scroll, 
          (index, item) =>
          {
              var element = item as UEExampleListItem;
              element.ItemName = string.Format("INDEX : {0}", (index + 1).ToString("000"));
          }
        );
    }
}
