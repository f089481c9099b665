// Stand-in for the handheld's soft keyboard (Microsoft.WindowsCE.Forms.InputPanel). A desktop has a
// real keyboard, so this keeps only the constructor that FindFrm calls and shows nothing.
namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel
    {
        public InputPanel()
        {
        }
    }
}
