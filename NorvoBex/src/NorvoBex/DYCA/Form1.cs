/*
 * Form that builds and hosts the decryption control CAInit borrows.
 */
using System.Windows.Forms;

namespace NorvoBex.DYCA
{
	partial class Form1 : Form
	{
		public Form1()
		{
			InitializeComponent();
		}
	}
}
