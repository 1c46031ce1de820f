/*
 * Stores the two menu layouts kept in the settings: the square menu as sixteen fixed slots and the
 * classic menu as a list of any length. DynamicSettings keeps each slot as its own property, so
 * the XML serializer writes Button1 to Button16. dynamicSettingsList, which the serializer
 * ignores, gives code an indexed view of those slots. Both classes have a copy constructor that
 * copies the items into new storage.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SubSquareMenu = PenSoft.Squaremenu.SubSquareMenu;

namespace PenSoft
{
    /// <summary>
    /// What the sixteen buttons of the square menu hold.
    /// </summary>
    [Serializable]
    public class DynamicSettings
    {
        public SubSquareMenu Button1 { get; set; }
        public SubSquareMenu Button2 { get; set; }
        public SubSquareMenu Button3 { get; set; }
        public SubSquareMenu Button4 { get; set; }
        public SubSquareMenu Button5 { get; set; }
        public SubSquareMenu Button6 { get; set; }
        public SubSquareMenu Button7 { get; set; }
        public SubSquareMenu Button8 { get; set; }
        public SubSquareMenu Button9 { get; set; }
        public SubSquareMenu Button10 { get; set; }
        public SubSquareMenu Button11 { get; set; }
        public SubSquareMenu Button12 { get; set; }
        public SubSquareMenu Button13 { get; set; }
        public SubSquareMenu Button14 { get; set; }
        public SubSquareMenu Button15 { get; set; }
        public SubSquareMenu Button16 { get; set; }

        /// <summary>
        /// The default layout: the three pens, eraser, selection, text, shape, undo, redo, insert
        /// image, sheet, folder, save, print, delete and all functions.
        /// </summary>
        public DynamicSettings()
        {
            // Sixteen items in slot order; the array goes through SetButtons, which needs at least
            // sixteen.
            SetButtons(new[]
            {
                SubSquareMenu.Pen1, SubSquareMenu.Pen2, SubSquareMenu.Pen3, SubSquareMenu.Eraser,
                SubSquareMenu.Select, SubSquareMenu.Text, SubSquareMenu.Shape, SubSquareMenu.Undo,
                SubSquareMenu.Redo, SubSquareMenu.InsertImage, SubSquareMenu.Sheet, SubSquareMenu.Folder,
                SubSquareMenu.Save, SubSquareMenu.Print, SubSquareMenu.Delete, SubSquareMenu.AllFunction,
            });
        }

        public DynamicSettings(DynamicSettings settings)
        {
            // Reads the source's slots into a list and writes them into this object's own slots,
            // so later changes to either object leave the other alone.
            SetButtons(settings.dynamicSettingsList.ToArray());
        }

        /// <summary>
        /// Button1 to Button16 in order (index 0 is Button1).
        /// </summary>
        [XmlIgnore]
        public List<SubSquareMenu> dynamicSettingsList
        {
            get
            {
                // A new list is built on each read, so changing it changes no button; to change
                // the layout, assign Button1 to Button16.
                return new List<SubSquareMenu>
                {
                    Button1, Button2, Button3, Button4, Button5, Button6, Button7, Button8,
                    Button9, Button10, Button11, Button12, Button13, Button14, Button15, Button16,
                };
            }
        }

        private void SetButtons(SubSquareMenu[] buttons)
        {
            // Index n goes to Button(n+1). With fewer than sixteen items the method throws
            // partway: given twelve, Button1 to Button12 are set and then buttons[12] throws
            // IndexOutOfRangeException. Items past the sixteenth are ignored.
            Button1 = buttons[0]; Button2 = buttons[1]; Button3 = buttons[2]; Button4 = buttons[3];
            Button5 = buttons[4]; Button6 = buttons[5]; Button7 = buttons[6]; Button8 = buttons[7];
            Button9 = buttons[8]; Button10 = buttons[9]; Button11 = buttons[10]; Button12 = buttons[11];
            Button13 = buttons[12]; Button14 = buttons[13]; Button15 = buttons[14]; Button16 = buttons[15];
        }
    }

    /// <summary>
    /// The items of the classic menu, in order.
    /// </summary>
    [Serializable]
    public class DynamicClassicSettings
    {
        public List<SubSquareMenu> Button { get; set; }

        /// <summary>
        /// For the serializer, which fills Button; ApplicationSettings sets GetDefault() itself.
        /// </summary>
        public DynamicClassicSettings()
        {
            Button = new List<SubSquareMenu>();
        }

        public DynamicClassicSettings(DynamicClassicSettings settings)
        {
            // A new list with the same items, so adding to or removing from one layout leaves the
            // other unchanged.
            Button = new List<SubSquareMenu>(settings.Button);
        }

        public static List<SubSquareMenu> GetDefault()
        {
            // Returns a new list on each call, with twelve items: the square default without
            // InsertImage, Save, Print and Delete.
            return new List<SubSquareMenu>
            {
                SubSquareMenu.Pen1, SubSquareMenu.Pen2, SubSquareMenu.Pen3, SubSquareMenu.Eraser,
                SubSquareMenu.Select, SubSquareMenu.Text, SubSquareMenu.Shape, SubSquareMenu.Undo,
                SubSquareMenu.Redo, SubSquareMenu.Sheet, SubSquareMenu.Folder, SubSquareMenu.AllFunction,
            };
        }
    }
}
