using System.Windows;

namespace pelvaNor
{
	public partial class App : Application
	{
	}
}
