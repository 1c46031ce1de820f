using System.Windows;
using System.Diagnostics.Contracts;
using System.Diagnostics.CodeAnalysis;

namespace TalreTo
{
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : Application
	{
    }


}
