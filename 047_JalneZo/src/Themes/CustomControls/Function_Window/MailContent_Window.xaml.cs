/*
 * A dialog owned by the main window that edits the SendContentClass in its DataContext. Its file
 * and photo menus bind to the shared common data and add attachments that refer to entries of the
 * shared generation lists by index. OK validates before closing with DialogResult true: every
 * attachment must pass Check, and when SafieEna is set a CameraID is required, with a missing one
 * flagged on the first ColorData entry. Cancel closes without a result.
 */
using System.Windows;
using System.Windows.Controls;
using JalneZo.Themes.CustomControls.Function;

namespace JalneZo.Themes.CustomControls.Function_Window
{
    public partial class MailContent_Window : Window
    {
        public MailContent_Window()
        {
            InitializeComponent();

            this.Owner = MotoData.m_CommonData.MainW;

            fileMenu.DataContext = MotoData.m_CommonData;
            PhotoMenu.DataContext = MotoData.m_CommonData;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Stays true only if every check below passes; the loop runs Check on every attachment
            // rather than stopping at the first failure.
            bool b_Upd = true;
            for (int i = 0; i < ((Common.SendContentClass)this.DataContext).Attachments.Count; i++)
            {
                Common.AttachmentClass a = ((Common.SendContentClass)this.DataContext).Attachments[i];
                if (a.Check() == false)
                {
                    b_Upd = false;
                }
            }

            ((Common.SendContentClass)this.DataContext).ColorData[0].Err = false;
            if (((Common.SendContentClass)this.DataContext).SafieEna)
            {
                // ColorData[0].Err is cleared just above so an earlier error does not linger once
                // the ID is filled or Safie is off; an empty CameraID sets it again.
                if(((Common.SendContentClass)this.DataContext).CameraID == "")
                {
                    ((Common.SendContentClass)this.DataContext).ColorData[0].Err = true;
                    b_Upd = false;
                }
            }

            if (b_Upd == false)
            {
                // The message says some items are unset; returning here keeps the dialog open so
                // they can be corrected.
                MessageBox.Show("未設定の項目があります。");
                return;
            }

            this.DialogResult = true;
            this.Close();

        }

        /// <summary>
        /// The chosen file generation setting (FileGenerateData) is attached as the file it writes.
        /// </summary>
        private void fileMenu_Click(object sender, RoutedEventArgs e)
        {
            // The clicked MenuItem's DataContext must be a FileGenerateClass; its position in
            // FileGenerateData becomes the attachment's Index, and IndexOf gives -1 for an item
            // not in that list.
            int index = MotoData.m_CommonData.FileGenerateData.IndexOf((Common.FileGenerateClass)((MenuItem)e.OriginalSource).DataContext);
            ((Common.SendContentClass)this.DataContext).Attachments.Add(new Common.AttachmentClass() { Type = (int)Common.SendContentClass.Attach.Fix, Index = index });
        }

        /// <summary>
        /// The chosen photo folder (PhotoGenerateData) is attached as its newest picture; FilePath holds the folder.
        /// </summary>
        private void PhotoMenu_Click(object sender, RoutedEventArgs e)
        {
            // e.OriginalSource is the clicked MenuItem, whose DataContext must be a
            // PictureGenerateClass; its index in PhotoGenerateData and its Name are stored on the
            // new attachment.
            Common.PictureGenerateClass photo = (Common.PictureGenerateClass)((MenuItem)e.OriginalSource).DataContext;
            int index = MotoData.m_CommonData.PhotoGenerateData.IndexOf(photo);
            ((Common.SendContentClass)this.DataContext).Attachments.Add(new Common.AttachmentClass() { Type = (int)Common.SendContentClass.Attach.TemplateNomal, Index = index, FilePath = photo.Name });
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
