namespace Sharp.RenbeTix.SHPenData
{
    /// <summary>
    /// 最後に見た画面の状態
    /// </summary>
    public class EndStatusData :DataDefinition
    {
        /// <summary>状態ID</summary>
        public string StatusId;
        /// <summary>状態タイプ</summary>
        public string StatusType;
        /// <summary>データ1</summary>
        public string Column1;
        /// <summary>データ2</summary>
        public string Column2;
        /// <summary>データ3</summary>
        public string Column3;
        /// <summary>データ4</summary>
        public string Column4;
        /// <summary>データ5</summary>
        public string Column5;
        /// <summary>データ6</summary>
        public string Column6;
        /// <summary>データ7</summary>
        public string Column7;
        /// <summary>データ8</summary>
        public string Column8;
        /// <summary>データ9</summary>
        public string Column9;
        /// <summary>データ10</summary>
        public string Column10;

        /// <summary>
        /// 各オプションの初期化
        /// </summary>
        /// <param name="id">状態ID。固定の値</param>
        /// <param name="type">状態タイプ</param>
        /// <param name="column1">情報１</param>
        /// <param name="column2">情報2</param>
        /// <param name="column3">情報3</param>
        /// <param name="column4">情報4</param>
        /// <param name="column5">情報5</param>
        /// <param name="column6">情報6</param>
        /// <param name="column7">情報7</param>
        /// <param name="column8">情報8</param>
        /// <param name="column9">情報9</param>
        /// <param name="column10">情報10</param>
        public EndStatusData(string id, string type, string column1, string column2,
                     string column3, string column4, string column5, string column6, string column7,
                     string column8, string column9, string column10)
        {
            // The ten columns are free-form text; what each one means depends on StatusType.
            StatusId = id;
            StatusType = type;
            Column1 = column1;
            Column2 = column2;
            Column3 = column3;
            Column4 = column4;
            Column5 = column5;
            Column6 = column6;
            Column7 = column7;
            Column8 = column8;
            Column9 = column9;
            Column10 = column10;
        }
    }
}
