using System;

namespace Sharp.RenbeTix.SHPenControl.BelderaWorkspace
{
    /// <summary>
    /// シートの背景画像（Background type="Image"）
    /// </summary>
    internal class BackGroundImage
    {
        /// <summary>
        /// 背景画像の配置方法。EnumTypes.ConvertFitType が FitTypes に変換する。
        /// </summary>
        public enum FitType
        {
            Arrange,
            Center,
            FitSheet
        }

        /// <summary>配置方法</summary>
        public FitType Fit { get; set; }

        /// <summary>画像ファイルのパス</summary>
        public string FileName { get; set; }
    }
}
