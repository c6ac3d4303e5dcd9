/*
 * Vertical list that grows its content area by each added item's height plus fixed padding.
 * Subclasses clone the template with CreateItem, fill it, then hand it to Post. Post parents the
 * item and runs UpdateLayout, which sizes the item and stretches the content. Reset clears
 * everything and runs on Awake, so the content height always starts from zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class VerticalList : MonoBehaviour {
    const float ITEM_PAD = 10f;

    [SerializeField]
    GameObject _itemTemplate;
    [SerializeField]
    protected GameObject _content;
    [SerializeField]
    Scrollbar _scrollbar;
    [SerializeField]
    protected float _minHeight = 50;
    [SerializeField]
    protected float _itemHeight = 50;
    // Use this for initialization
	void Awake () {
        Reset();
	}

    public void Reset()
    {
        foreach (Transform child in _content.transform)
        {
            // Unity's Destroy takes effect at the end of the frame, so the children are still
            // present for the rest of this frame.
            Destroy(child.gameObject);
        }
        var contentRect = _content.GetComponent<RectTransform>();
        // Zeroing the height matters because UpdateLayout adds each item's height to the current
        // height.
        contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, 0);
    }

    protected void Post(GameObject newItem)
    {
        AppLog.Info("newItem=>" + (newItem != null));
        AppLog.Info("_content=>" + (_content != null));
        newItem.transform.SetParent(_content.transform, false);
        UpdateLayout(newItem);
    }

    protected GameObject CreateItem()
    {
        return Instantiate(_itemTemplate);
    }

    void UpdateLayout(GameObject item)
    {
        var itemHeight = GetItemHeight(item);
        // Heights are floored at _minHeight. For example, with 30 returned and a minimum of 50,
        // the item gets a preferred height of 60 and the content grows by 60.
        itemHeight = itemHeight>_minHeight ? itemHeight : _minHeight;
        var newlayout = item.GetComponent<LayoutElement>();
        // The item must carry a LayoutElement, or this access fails.
        newlayout.preferredHeight = itemHeight + ITEM_PAD;

        var contentRect = _content.GetComponent<RectTransform>();
        var width = contentRect.sizeDelta.x;
        var height = contentRect.sizeDelta.y;
        var targetHeight = height + itemHeight + ITEM_PAD;
        contentRect.sizeDelta = new Vector2(width, targetHeight);

        // Once the content is taller than 308 and the scrollbar is already below 0.1, the value is
        // set to 0 after a short delay, so the view stays at that end as new items arrive.
        if(targetHeight > 308f && _scrollbar.value < 0.1f){
            Helper.Delay(0.1f, ()=>{
                _scrollbar.value = 0;
            });
        }

    }

    /// <summary>
    /// Override this to size items by their contents; the default uses the fixed _itemHeight.
    /// </summary>
    protected virtual float GetItemHeight(GameObject item)
    {
        return _itemHeight;
    }
}
