/*
 * Holds a page record: its index, size, background settings and creation time. It also keeps view
 * state such as scale factor, display point, page type, z-order and parent page id.
 */
using System;
using System.Windows;

using Sharp.RenbeTix.SHPenUtility;
using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
public class PageData : DataDefinition
{
    public int             PageIndex;
    public Size            PageSize;
    public BackgroundSetting     Background;
    public long            CreateDate;
    /// <summary>
    /// The short constructor leaves this at 1, the display point, page type and z-index at 0, and
    /// the parent page id empty.
    /// </summary>
    public double Scalefactor = 1;
    public double DisplayPointX;
    public double DisplayPointY;
    public int PageType;
    public int ZIndex;
    public string ParentPageID = string.Empty;
    /// <summary>コンストラクタ</summary>
    public PageData(int index, Size size, BackgroundSetting background, long createdate)
    {
        PageIndex = index;
        PageSize = size;
        Background = background;
        CreateDate = createdate;
    }

    public PageData( int index , Size size , BackgroundSetting background , long createdate , double scalefactor , double pointX , double pointY , int pageType , int zIndex ,string parentId = "")
    {
        PageIndex = index;
        PageSize = size;
        Background = background;
        CreateDate = createdate;
        Scalefactor = scalefactor;
        DisplayPointX = pointX;
        DisplayPointY = pointY;
        PageType = pageType;
        ZIndex = zIndex;
        // Omitting parentId stores an empty string, the same value the field starts with.
        ParentPageID = parentId;
    }
}

}
