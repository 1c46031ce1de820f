using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Markup;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Which colour list a FontColorClass belongs to: the text colour or the fill.
    /// </summary>
    public enum FontPropertyType
    {
        COLOR,
        BGCOLOR,
    }

    /// <summary>
    /// One colour of the font menus; the custom colour item changes its value in place.
    /// </summary>
    public class FontColorClass : INotifyPropertyChanged
    {
        private Color colorValue;

        public string ColorName { get; set; }
        public string ImagePath { get; set; }
        public string SelectedImagePath { get; set; }
        public int FontPropertyType { get; set; }

        public Color ColorValue
        {
            get { return colorValue; }
            set
            {
                if (value != colorValue)
                {
                    colorValue = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ColorValue"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// One of bold, italic and underline in the font menus.
    /// </summary>
    public class FontStyleClass
    {
        public string ImagePath { get; set; }
        public string SelectedImagePath { get; set; }
        public string Text { get; set; }
        public string FontStyle { get; set; }
    }

    /// <summary>
    /// The font both font submenus send: name, size in points, colours, styles and translucency.
    /// </summary>
    public abstract class FontEventArgsBase : BaseSMSubmenuPropertyChangedEventArgs
    {
        public string fontName;
        public double fontSize;
        public Color fontColor;
        public Color fontBackgroundColor;
        public bool fontBlock;
        public bool fontItalic;
        public bool fontUnderline;
        public bool fontTransparent;

        protected FontEventArgsBase(SMSubmenuEventArgsType eventArgsType) : base(eventArgsType)
        {
        }
    }

    /// <summary>
    /// The font the text tool writes with, sent by the square menu's text submenu. A new one
    /// starts from the font settings; fontSize is in points.
    /// </summary>
    public class FontPropertyEventArgs : FontEventArgsBase
    {
        public double fontOpacity;

        public FontPropertyEventArgs() : base(SMSubmenuEventArgsType.PropertyChange)
        {
            FontSettings settings = App.DefaultSettings.PensoftAppSettings.FontSettings;
            fontName = settings.FontName;
            fontSize = Globals.PixelsToPoints(settings.FontSize);
            fontColor = settings.FontColor;
            fontBackgroundColor = settings.FontBackgroundColor;
            fontBlock = settings.FontBlock;
            fontItalic = settings.FontItalic;
            fontUnderline = settings.FontUnderline;
            fontTransparent = settings.FontTransparent;
            fontOpacity = settings.FontOpacity;
        }
    }

    /// <summary>
    /// The font of a text object, sent by its property submenu (context menu).
    /// </summary>
    public class FontPropEventArgs : FontEventArgsBase
    {
        public bool isPropertyChange;
        public bool visibilityChange;

        public FontPropEventArgs() : base(SMSubmenuEventArgsType.PropertyButtonView)
        {
        }
    }

    /// <summary>
    /// The lists the font submenus show.
    /// </summary>
    internal static class FontMenuLists
    {
        public static ObservableCollection<FontColorClass> Colors(FontPropertyType type)
        {
            var items = new ObservableCollection<FontColorClass>
            {
                new FontColorClass { ColorName = Properties.Resources.Black, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Black), FontPropertyType = (int)type },
                new FontColorClass { ColorName = Properties.Resources.Red, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Red), FontPropertyType = (int)type },
                new FontColorClass { ColorName = Properties.Resources.Blue, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Blue), FontPropertyType = (int)type },
                new FontColorClass { ColorName = Properties.Resources.Green, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Green), FontPropertyType = (int)type },
                new FontColorClass { ColorName = Properties.Resources.Yellow, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Yellow), FontPropertyType = (int)type },
                new FontColorClass { ColorName = Properties.Resources.White, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.White), FontPropertyType = (int)type },
            };
            if (type == FontPropertyType.BGCOLOR)
            {
                items.Add(new FontColorClass { ColorName = Properties.Resources.NoFill, ImagePath = Globals.IconImageBasePath + "NoColor.png", SelectedImagePath = Globals.IconImageBasePath + "NoColor.png", ColorValue = System.Windows.Media.Colors.Transparent, FontPropertyType = (int)type });
            }
            return items;
        }

        public static ObservableCollection<FontStyleClass> Styles()
        {
            return new ObservableCollection<FontStyleClass>
            {
                new FontStyleClass { ImagePath = Globals.IconImageBasePath + "Bold.png", SelectedImagePath = Globals.IconImageBasePath + "Bold_selected.png", Text = Properties.Resources.Bold, FontStyle = "Bold" },
                new FontStyleClass { ImagePath = Globals.IconImageBasePath + "Italic.png", SelectedImagePath = Globals.IconImageBasePath + "Italic_selected.png", Text = Properties.Resources.Italic, FontStyle = "Italic" },
                new FontStyleClass { ImagePath = Globals.IconImageBasePath + "Underline.png", SelectedImagePath = Globals.IconImageBasePath + "underline_selected.png", Text = Properties.Resources.Underline, FontStyle = "Underline" },
            };
        }

        /// <summary>
        /// The system's font families by their source name, sorted.
        /// </summary>
        public static ObservableCollection<string> FontNames()
        {
            return new ObservableCollection<string>(Fonts.SystemFontFamilies.Select(f => f.Source).Where(s => !string.IsNullOrEmpty(s)).OrderBy(s => s));
        }

        public static readonly double[] FontSizes = { 8, 10, 12, 14, 16, 18, 20, 24, 28, 36, 48, 72 };
    }
}

namespace PenSoft
{
    using System.Windows.Controls;

    /// <summary>
    /// The lists shared by the two font submenus: it fills them, shows a font in them and reads
    /// the font they show.
    /// </summary>
    internal class FontMenuView
    {
        private readonly ListBox names;
        private readonly ListBox sizes;
        private readonly ListView styles;
        private readonly ListView colors;
        private readonly ListView backgrounds;
        private readonly CheckBox translucent;

        public readonly ObservableCollection<FontColorClass> ColorItems = FontMenuLists.Colors(FontPropertyType.COLOR);
        public readonly ObservableCollection<FontColorClass> BackgroundItems = FontMenuLists.Colors(FontPropertyType.BGCOLOR);
        public readonly ObservableCollection<FontStyleClass> StyleItems = FontMenuLists.Styles();

        /// <summary>
        /// True while the lists are being set from code, so selection events are not taken as
        /// the user's choice.
        /// </summary>
        public bool Updating { get; private set; }

        public FontMenuView(ListBox names, ListBox sizes, ListView styles, ListView colors, ListView backgrounds, CheckBox translucent)
        {
            this.names = names;
            this.sizes = sizes;
            this.styles = styles;
            this.colors = colors;
            this.backgrounds = backgrounds;
            this.translucent = translucent;
            names.ItemsSource = FontMenuLists.FontNames();
            sizes.ItemsSource = FontMenuLists.FontSizes;
            styles.ItemsSource = StyleItems;
            colors.ItemsSource = ColorItems;
            backgrounds.ItemsSource = BackgroundItems;
        }

        public void Show(FontEventArgsBase font)
        {
            Show(font.fontName, font.fontSize, font.fontColor, font.fontBackgroundColor, font.fontBlock, font.fontItalic, font.fontUnderline, font.fontTransparent);
        }

        /// <summary>
        /// Takes the font the lists show into the arguments; what no list marks stays as it was.
        /// </summary>
        public void Read(FontEventArgsBase font)
        {
            font.fontName = FontName(font.fontName);
            font.fontSize = FontSize(font.fontSize);
            font.fontColor = FontColor(font.fontColor);
            font.fontBackgroundColor = BackgroundColor(font.fontBackgroundColor);
            font.fontBlock = HasStyle("Bold");
            font.fontItalic = HasStyle("Italic");
            font.fontUnderline = HasStyle("Underline");
            font.fontTransparent = Transparent;
        }

        private void Show(string fontName, double fontSize, Color fontColor, Color backgroundColor, bool bold, bool italic, bool underline, bool transparent)
        {
            Updating = true;
            names.SelectedItem = fontName;
            if (names.SelectedItem != null)
            {
                names.ScrollIntoView(names.SelectedItem);
            }
            sizes.SelectedItem = FontMenuLists.FontSizes.Cast<double?>().FirstOrDefault(s => Math.Abs(s.Value - fontSize) < 0.5);
            // Colours are compared without alpha: a translucent text keeps its colour entry.
            colors.SelectedItem = ColorItems.FirstOrDefault(c => c.ColorValue.R == fontColor.R && c.ColorValue.G == fontColor.G && c.ColorValue.B == fontColor.B);
            backgrounds.SelectedItem = backgroundColor.A == 0
                ? BackgroundItems.FirstOrDefault(c => c.ColorValue == System.Windows.Media.Colors.Transparent)
                : BackgroundItems.FirstOrDefault(c => c.ColorValue.A != 0 && c.ColorValue.R == backgroundColor.R && c.ColorValue.G == backgroundColor.G && c.ColorValue.B == backgroundColor.B);
            styles.SelectedItems.Clear();
            if (bold)
            {
                styles.SelectedItems.Add(StyleItems[0]);
            }
            if (italic)
            {
                styles.SelectedItems.Add(StyleItems[1]);
            }
            if (underline)
            {
                styles.SelectedItems.Add(StyleItems[2]);
            }
            translucent.IsChecked = transparent;
            Updating = false;
        }

        public string FontName(string current)
        {
            return names.SelectedItem as string ?? current;
        }

        public double FontSize(double current)
        {
            return sizes.SelectedItem is double size ? size : current;
        }

        public Color FontColor(Color current)
        {
            return colors.SelectedItem is FontColorClass item ? item.ColorValue : current;
        }

        public Color BackgroundColor(Color current)
        {
            return backgrounds.SelectedItem is FontColorClass item ? item.ColorValue : current;
        }

        public bool HasStyle(string style)
        {
            return styles.SelectedItems.OfType<FontStyleClass>().Any(s => s.FontStyle == style);
        }

        public bool Transparent
        {
            get { return translucent.IsChecked == true; }
        }

        /// <summary>
        /// A press on an item: a colour is chosen in its list, a style is switched on or off.
        /// Returns false for anything else.
        /// </summary>
        public bool ItemPressed(object dataContext)
        {
            if (dataContext is FontColorClass color)
            {
                if (color.FontPropertyType == (int)FontPropertyType.COLOR)
                {
                    colors.SelectedItem = color;
                }
                else
                {
                    backgrounds.SelectedItem = color;
                }
                return true;
            }
            if (dataContext is FontStyleClass style)
            {
                if (styles.SelectedItems.Contains(style))
                {
                    styles.SelectedItems.Remove(style);
                }
                else
                {
                    styles.SelectedItems.Add(style);
                }
                return true;
            }
            return false;
        }
    }
}
