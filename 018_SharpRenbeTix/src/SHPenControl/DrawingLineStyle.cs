namespace Sharp.RenbeTix.SHPenControl
{
    /// <summary>
    /// Numeric values are fixed and may be stored, so existing numbers must not be changed.
    /// </summary>
    public enum DrawingLineStyle : int
    {
        /// <summary>
        /// 実線
        /// </summary>
        Solid = 0,
        /// <summary>
        /// 点線１
        /// </summary>
        Dotted1 = 1,
        /// <summary>
        /// 点線２
        /// </summary>
        Dotted2 = 2,
        /// <summary>
        /// 破線１
        /// </summary>
        Broken1 = 3,
        /// <summary>
        /// 点線１
        /// </summary>
        Dashed1 = 4,
        /// <summary>
        /// 破線２
        /// </summary>
        Broken2 = 5,
        /// <summary>
        /// 点線２
        /// </summary>
        Dashed2 = 6,
        /// <summary>
        /// 一点鎖線
        /// </summary>
        Chain = 7,
    }
}
