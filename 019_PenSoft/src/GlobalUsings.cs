// The menu enlargement is one enum, SquareMenu's; the program's own copy (MenuSize4K.cs) is left out of the build.
global using MenuSize4K = SquareMenu.Globals.MenuSize4K;
