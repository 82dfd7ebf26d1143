/*
 * Loads every saved scene file at startup, then shows group 0's scene list in the window's list
 * box.
 */
namespace BriteTia
{
    using System.Windows;
    using XSpliteS.SceneModel;

    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            SceneManager.GetInst().loadAllSceneFile();
            sceneListBox.ItemsSource = SceneManager.GetInst().GetSceneListByPanel(0);
        }
    }
}
