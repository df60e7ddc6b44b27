/*
 * Hosts a single ActiveX control on a small Windows Forms window.
 */
using System.Windows.Forms;

namespace NorvoBex.JXCA
{
    internal partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }
    }
}
