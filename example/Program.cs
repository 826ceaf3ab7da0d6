using System;
using System.Drawing;
using System.Windows.Forms;

namespace Example
{
    // The program that uses the two libraries: one Form showing the picture file given on the command line.
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm(args.Length > 0 ? args[0] : null));
        }
    }

    class MainForm : Form
    {
        public MainForm(string path)
        {
            Text = path == null ? "Example" : "Example - " + path;
            ClientSize = new Size(800, 600);
        }
    }
}
