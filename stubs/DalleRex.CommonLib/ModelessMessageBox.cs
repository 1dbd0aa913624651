// Stand-in for DalleRex.CommonLib, outside code that no package registry serves. It holds only
// the member that this project calls: a message box that does not block its caller.
using System.Threading;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Shows a message box on a background thread of its own, so the caller goes on at once.
	/// </summary>
	public class ModelessMessageBox
	{
		public static void Show(string text)
		{
			Thread objThread = new Thread(delegate() { MessageBox.Show(text); });
			objThread.IsBackground = true;
			objThread.Start();
		}
	}
}
