using System.Drawing;
using System.Windows.Forms;
using Torrira.WebService.DataManager.Client;

namespace Torrira.WebService.Tools.UI
{
    /// <summary>
    /// Yes / No question asked once per item of a series: "Yes to all" and "No to all" answer the
    /// remaining questions of the series without showing the box, until Reset.
    /// </summary>
    public class TorriraMessageBox : Form
    {
        private readonly PictureBox m_icon = new PictureBox();
        private readonly Label m_text = new Label();
        private TorriraMsgBoxResult? m_answerToAll;

        public TorriraMessageBox()
        {
            this.ClientSize = new Size(420, 130);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;

            m_icon.Location = new Point(12, 12);
            m_icon.Size = new Size(48, 48);
            m_icon.SizeMode = PictureBoxSizeMode.CenterImage;
            m_text.Location = new Point(70, 12);
            m_text.Size = new Size(338, 70);
            this.Controls.Add(m_icon);
            this.Controls.Add(m_text);

            AddButton("Global_Yes", TorriraMsgBoxResult.Yes, 0);
            AddButton("Global_YesToAll", TorriraMsgBoxResult.YesToAll, 1);
            AddButton("Global_No", TorriraMsgBoxResult.No, 2);
            AddButton("Global_NoToAll", TorriraMsgBoxResult.NoToAll, 3);
        }

        private void AddButton(string _textKey, TorriraMsgBoxResult _result, int _position)
        {
            Button button = new Button();
            button.Text = ResourceProvider.GetString(_textKey);
            button.Location = new Point(90 + _position * 80, 94);
            button.Click += (_sender, _e) =>
            {
                Result = _result;
                this.DialogResult = DialogResult.OK;
            };
            this.Controls.Add(button);
        }

        /// <summary>
        /// Last button pressed.
        /// </summary>
        public TorriraMsgBoxResult Result { get; private set; }

        public void SetIcon(Image _icon)
        {
            m_icon.Image = _icon;
        }

        /// <summary>
        /// Starts a new series: the next ShowBox asks again.
        /// </summary>
        public void Reset()
        {
            m_answerToAll = null;
        }

        /// <summary>
        /// Asks the question; returns Yes or No (a "to all" answer counts as Yes or No).
        /// </summary>
        public TorriraMsgBoxResult ShowBox(string _text, string _caption)
        {
            if (m_answerToAll == null)
            {
                m_text.Text = _text;
                this.Text = _caption;
                Result = TorriraMsgBoxResult.No;
                this.ShowDialog();
                if (Result == TorriraMsgBoxResult.YesToAll || Result == TorriraMsgBoxResult.NoToAll)
                {
                    m_answerToAll = Result;
                }
            }
            TorriraMsgBoxResult answer = m_answerToAll ?? Result;
            return answer == TorriraMsgBoxResult.Yes || answer == TorriraMsgBoxResult.YesToAll ? TorriraMsgBoxResult.Yes : TorriraMsgBoxResult.No;
        }
    }
}
