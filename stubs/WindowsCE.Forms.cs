// Stand-in for Microsoft.WindowsCE.Forms of the original handheld: the soft keyboard, of which the
// program only makes one. This machine has a real keyboard.
namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel : System.ComponentModel.Component
	{
	}
}
