using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using TorreZo;
using Vintasoft.Annotation;
using Vintasoft.Imaging;

namespace Example
{
    // The program that uses the two libraries: one Form showing the picture file given on the command line.
    static class Program
    {
        /// <summary>
        /// WinForms needs a single-threaded apartment on the UI thread, which the file dialogs and
        /// other OLE-based features rely on.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            // With no argument the path is null, the title stays "Example" and both tabs start
            // empty.
            Application.Run(new MainForm(args.Length > 0 ? args[0] : null));
        }
    }

    class MainForm : Form
    {
        readonly string path;
        readonly AnnotationViewer annotationViewer = new AnnotationViewer();
        readonly ThumbnailViewer thumbnailViewer = new ThumbnailViewer();
        readonly ToolStripComboBox annotationKind = new ToolStripComboBox();
        readonly SplitContainer split = new SplitContainer();
        readonly GdViewer gdViewer = new GdViewer();
        readonly Label gdStatus = new Label();

        public MainForm(string path)
        {
            this.path = path;
            Text = path == null ? "Example" : "Example - " + path;
            ClientSize = new Size(800, 600);

            // One tab for each library's viewer.
            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            TabPage vintasoftPage = new TabPage("Vintasoft");
            tabs.TabPages.Add(vintasoftPage);
            Controls.Add(tabs);

            // The thumbnails keep their width when the Form is resized.
            split.Dock = DockStyle.Fill;
            // Panel1 keeps its size on resize, so only the viewer panel grows or shrinks.
            split.FixedPanel = FixedPanel.Panel1;
            thumbnailViewer.Dock = DockStyle.Fill;
            // The thumbnail viewer follows annotationViewer's images and focus, so it shows the
            // same pages.
            thumbnailViewer.MasterViewer = annotationViewer;
            annotationViewer.Dock = DockStyle.Fill;
            annotationViewer.SizeMode = ImageSizeMode.BestFit;
            split.Panel1.Controls.Add(thumbnailViewer);
            split.Panel2.Controls.Add(annotationViewer);
            // The split is added before the tool strip: the control added later docks first, so
            // the strip takes its Top strip and the Fill split gets the rest; the other order
            // leaves the split under the strip.
            vintasoftPage.Controls.Add(split);

            ToolStrip tools = new ToolStrip();
            annotationKind.DropDownStyle = ComboBoxStyle.DropDownList;
            annotationKind.Items.AddRange(new object[] { "Rectangle", "Text", "Stamp", "Lines", "Polygon", "Ruler", "Rulers", "Image" });
            // With index 0 selected up front, SelectedItem is never null when NewAnnotation reads
            // it.
            annotationKind.SelectedIndex = 0;
            tools.Items.Add(annotationKind);
            // Each Draw click builds a fresh annotation of the kind chosen in the combo box.
            tools.Items.Add("Draw", null, delegate { annotationViewer.BuildAnnotation(NewAnnotation()); });
            tools.Items.Add("Save annotations...", null, SaveAnnotations);
            tools.Items.Add("Load annotations...", null, LoadAnnotations);
            tools.Items.Add("Burn into image", null, delegate
            {
                // The bounds check makes the button do nothing when no image is focused or loaded.
                if (annotationViewer.FocusedIndex >= 0 && annotationViewer.FocusedIndex < annotationViewer.Images.Count)
                    annotationViewer.AnnotationController.MergeImageWithAnnotations(annotationViewer.FocusedIndex);
            });
            vintasoftPage.Controls.Add(tools);

            if (path != null)
            {
                // The Vintasoft decoders take pictures only (a PDF, say, is refused): the tab then stays empty.
                try
                {
                    annotationViewer.Images.Add(path);
                    // Focusing the first page is what makes the viewer show the file once it is
                    // added.
                    annotationViewer.FocusedIndex = 0;
                }
                catch (Exception ex)
                {
                    // The failure is only noted in the title; the Form still opens and the TorreZo
                    // tab still gets the file.
                    Text += " (Vintasoft: " + ex.Message + ")";
                }
            }

            // TorreZo's viewer beside it, with its own context menu (right click) for pages, zoom,
            // rotation, mouse modes and quality; a status line tells when the display is refused.
            TabPage torreZoPage = new TabPage("TorreZo");
            tabs.TabPages.Add(torreZoPage);
            gdViewer.Dock = DockStyle.Fill;
            gdStatus.Dock = DockStyle.Bottom;
            gdStatus.Visible = false;
            torreZoPage.Controls.Add(gdViewer);
            // As on the other tab, the Fill viewer is added before the Bottom status label, so the
            // label keeps its line.
            torreZoPage.Controls.Add(gdStatus);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // This is set here rather than in the constructor so that the 150 pixels are checked
            // against the split's docked width, not its small default size.
            split.SplitterDistance = 150;
            if (path != null)
            {
                TorreZoStatus status = gdViewer.DisplayFromFile(path);
                // The status line appears only on failure and stays hidden otherwise.
                if (status != TorreZoStatus.OK)
                {
                    gdStatus.Text = "GdViewer.DisplayFromFile: " + status;
                    gdStatus.Visible = true;
                }
            }
        }

        AnnotationBase NewAnnotation()
        {
            // The cases must match the combo box strings exactly; any other string gives a
            // rectangle.
            switch ((string)annotationKind.SelectedItem)
            {
                case "Text":
                    TextAnnotation text = new TextAnnotation();
                    text.Text = "Text";
                    return text;
                case "Stamp":
                    StampAnnotation stamp = new StampAnnotation();
                    stamp.Text = "Stamp";
                    return stamp;
                case "Lines": return new LinesAnnotation();
                case "Polygon": return new PolygonAnnotation();
                case "Ruler": return new RulerAnnotation();
                case "Rulers": return new RulersAnnotation();
                case "Image": return new ReferencedImageAnnotation(path);
                default: return new RectangleAnnotation();
            }
        }

        void SaveAnnotations(object sender, EventArgs e)
        {
            AnnotationCollection annotations = annotationViewer.AnnotationController.SelectedCollection;
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "XML files|*.xml";
                // With no selected collection the dialog is not even shown.
                if (annotations != null && dialog.ShowDialog(this) == DialogResult.OK)
                    annotations.Save().Save(dialog.FileName);
            }
        }

        void LoadAnnotations(object sender, EventArgs e)
        {
            AnnotationCollection annotations = annotationViewer.AnnotationController.SelectedCollection;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "XML files|*.xml";
                // The file is parsed completely before the collection is touched, so an XML that
                // fails to parse leaves the annotations as they were.
                if (annotations != null && dialog.ShowDialog(this) == DialogResult.OK)
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(dialog.FileName);
                    annotations.Load(xml);
                }
            }
        }
    }
}
