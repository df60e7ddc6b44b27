using System.Windows.Forms;
using AxSecNdjzLib;
using NorvoBex;

namespace NorvoBex.GALVABEX
{
    partial class Form1 : Form
    {
        /// <summary>
        /// Exists only to host axSecNdjz1; GALVABEXImp creates it but never shows it.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
        }
    }
}
