// The form that GDZQCAImp creates, never shown, to host its SZCA key control (axSZCAPKIA2); missing
// from the parts, written from its caller: only what GDZQCAImp uses.
using System.ComponentModel;
using System.Windows.Forms;

namespace NorvoBex.GDZQCA
{
    internal class Form1 : Form
    {
        public AxSZCAPKIALib2.AxSZCAPKIA axSZCAPKIA2;

        public Form1()
        {
            axSZCAPKIA2 = new AxSZCAPKIALib2.AxSZCAPKIA();
            ((ISupportInitialize)axSZCAPKIA2).BeginInit();
            Controls.Add(axSZCAPKIA2);
            ((ISupportInitialize)axSZCAPKIA2).EndInit();
        }
    }
}
