// The form that SZCAImp creates, never shown, to host its SZCA key control (axSZCAPKIA1); missing
// from the parts, written from its caller: only what SZCAImp uses.
using System.ComponentModel;
using System.Windows.Forms;

namespace NorvoBex.SZCA
{
    internal class Form1 : Form
    {
        public AxSZCAPKIALib2.AxSZCAPKIA axSZCAPKIA1;

        public Form1()
        {
            axSZCAPKIA1 = new AxSZCAPKIALib2.AxSZCAPKIA();
            ((ISupportInitialize)axSZCAPKIA1).BeginInit();
            Controls.Add(axSZCAPKIA1);
            ((ISupportInitialize)axSZCAPKIA1).EndInit();
        }
    }
}
