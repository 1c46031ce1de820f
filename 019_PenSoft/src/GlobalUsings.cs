// The menu enlargement is one enum, SquareMenu's; the program's own copy (MenuSize4K.cs) is left out of the build.
global using MenuSize4K = SquareMenu.Globals.MenuSize4K;
// Culture from lang.ini: one ExternalCultureSetting for the program and its helpers, the fullest (013, with GetCultureInfo).
global using ExternalCultureSetting = Applications.MailMemberUI.ExternalCultureSetting;
