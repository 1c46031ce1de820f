/*
 * Event data for page events that carries an optional offset point.
 */
using System;
using System.Windows;

namespace Sharp.RenbeTix.ElnoVo
{
    internal class PageEventArg : EventArgs
    {
        /// <summary>
        /// Note(ノート）側から渡された時は、オフセットは0もしくは移動したオフセットになる
        /// これが、非nullの場合に差分移動する
        /// </summary>
        public Point? offset;
    }
}
