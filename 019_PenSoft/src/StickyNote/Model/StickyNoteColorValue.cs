/*
 * Maps a sticky note color to two WPF colors: a page background and a drag-area color whose red,
 * green and blue values are each lower. Every constructor rebuilds both tables with the same five
 * keys. The getters read the entry for the color fixed at construction, and the Color constructor
 * does the reverse lookup on the background table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using PenSoft.StickyNotes.ModelService;

namespace PenSoft.StickyNote.Model
{
    public class StickyNoteColorValue
    {
        private StickyNoteColor stickyNoteColor;

        private Dictionary<StickyNoteColor, Color> stickyNoteBackgroundColor;

        private Dictionary<StickyNoteColor, Color> stickyNoteDragAreaColor;

        public StickyNoteColorValue(StickyNoteColor noteColor)
        {
            this.stickyNoteColor = noteColor;
            this.InitializeColorValues();
        }

        /// <summary>
        /// Chaining to the Yellow constructor fills the tables first. The color is then found by
        /// position, relying on Keys and Values of one dictionary enumerating in the same order.
        /// For example (176,212,238) sits at index 1, giving Blue. A color not in the table makes
        /// FindIndex return -1, and the list indexer then throws ArgumentOutOfRangeException.
        /// </summary>
        public StickyNoteColorValue(Color colorValue) : this(StickyNoteColor.Yellow)
        {
            this.stickyNoteColor = this.stickyNoteBackgroundColor
                                       .Keys
                                       .ToList()[this.stickyNoteBackgroundColor
                                                     .Values.ToList()
                                                     .FindIndex(colorItem => colorItem.Equals(colorValue))];
        }

        private void InitializeColorValues()
        {
            this.stickyNoteBackgroundColor = new Dictionary<StickyNoteColor, Color>()
            {
                {StickyNoteColor.Red,    Color.FromRgb(246,198,198)},
                {StickyNoteColor.Blue,   Color.FromRgb(176,212,238)},
                {StickyNoteColor.Green,  Color.FromRgb(165,232,200)},
                {StickyNoteColor.Yellow, Color.FromRgb(231,232,165)},
                {StickyNoteColor.White,  Color.FromRgb(244,244,244)},
            };


            this.stickyNoteDragAreaColor = new Dictionary<StickyNoteColor, Color>()
            {
                {StickyNoteColor.Red,   Color.FromRgb(243,169,169) },
                {StickyNoteColor.Blue,   Color.FromRgb(138,195,235) },
                {StickyNoteColor.Green,  Color.FromRgb(97,219,180) },
                {StickyNoteColor.Yellow, Color.FromRgb(219,197,97) },
                {StickyNoteColor.White,  Color.FromRgb(217,217,217) },
            };
        }

        /// <summary>
        /// A StickyNoteColor that is not one of the five keys makes this lookup throw
        /// KeyNotFoundException; the same holds for GetDragAreaColor.
        /// </summary>
        public Color GetBackgroundColor()
        {
            return this.stickyNoteBackgroundColor[this.stickyNoteColor];
        }

        public Color GetDragAreaColor()
        {
            return this.stickyNoteDragAreaColor[this.stickyNoteColor];
        }
    }
}
