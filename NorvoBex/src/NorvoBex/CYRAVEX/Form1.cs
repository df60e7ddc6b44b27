/*
 * Hosts the generated designer layout, including its ActiveX control.
 */
using System.Windows.Forms;

namespace NorvoBex.CYRAVEX
{
    internal partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }
    }
}
