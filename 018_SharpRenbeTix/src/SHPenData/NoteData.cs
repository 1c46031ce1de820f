/*
 * Holds note-level metadata: the name, the index, create, view and update times, and the type and
 * file name of the source file. The fields are public and are first set by the constructors.
 */
using System;
using System.Windows;

using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenUtility;


namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
public class NoteData : DataDefinition
{
    #region PUBLIC_MEMBERS

    public string NoteName;
    public int NoteIndex;
    public long CreateDate;
    public long ViewDate;
    public long UpdateDate;
    public FileTypes OriginalType;
    public string OriginalFileName;

    /// <summary>
    /// Starts as true for every newly built note, whichever constructor is used.
    /// </summary>
    internal bool isEdit = true;
    #endregion

    /// <summary>コンストラクタ</summary>
    public NoteData( string name , int index , long createDate , long viewDate , long updateDate , FileTypes originalType , string originaiFileName )
    {
        NoteName = name;
        NoteIndex = index;
        CreateDate = createDate;
        ViewDate = viewDate;
        UpdateDate = updateDate;
        OriginalType = originalType;
        OriginalFileName = originaiFileName;
    }

    /// <summary>
    /// Older signature without a view time. It copies createDate into ViewDate, so the note reads
    /// as viewed at the moment it was created.
    /// </summary>
    [Obsolete("Remove After a while")]
    public NoteData( string name, int index, long createDate, long updateDate, FileTypes originalType, string originaiFileName )
    {
        NoteName = name;
        NoteIndex = index;
        CreateDate = createDate;
        ViewDate = createDate;
        UpdateDate = updateDate;
        OriginalType = originalType;
        OriginalFileName = originaiFileName;
    }
}

}
