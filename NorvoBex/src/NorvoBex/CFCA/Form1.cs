/*
 * Hidden form whose constructor initializes the decrypt ActiveX control that CAInit takes.
 */
using System.Windows.Forms;

namespace NorvoBex.CFCA
{
    partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }
    }
}
