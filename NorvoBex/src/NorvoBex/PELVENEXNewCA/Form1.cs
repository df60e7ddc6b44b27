// The form that PELVENEXNewCAImp creates, never shown, to host its key control (axzSignSealAPI1);
// missing from the parts, written from its caller: only what PELVENEXNewCAImp uses.
using System.ComponentModel;
using System.Windows.Forms;
using AxzSignSealAPILib;

namespace NorvoBex.PELVENEXNewCA
{
    internal class Form1 : Form
    {
        public AxzSignSealAPI axzSignSealAPI1;

        public Form1()
        {
            axzSignSealAPI1 = new AxzSignSealAPI();
            ((ISupportInitialize)axzSignSealAPI1).BeginInit();
            Controls.Add(axzSignSealAPI1);
            ((ISupportInitialize)axzSignSealAPI1).EndInit();
        }
    }
}
