/*
 * Extends ISMSubmenuControl with a submenu-type change event and with methods that initialize or
 * refresh its buttons and lists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SquareMenu;

namespace PenSoft
{
    public interface IDynamicmenuControl : ISMSubmenuControl
    {
        event EventHandler<SubmenuTypeEventargs> OnSubmenuTypeChanged;
        void UpdateControlList();
        void InitDynamicmenuButtons();
        void InitSubmenuList();
    }

}
