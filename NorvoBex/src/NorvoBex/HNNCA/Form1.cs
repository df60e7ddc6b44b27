/*
 * Hosts the ActiveX control that HNNCAImp.CAInit takes from a new instance.
 */
using System.Windows.Forms;

namespace NorvoBex.HNNCA
{
    partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }
    }
}
