/*
 * Provides a license key input box that normalizes text as it is typed and reports progress
 * through two events. PreviewKeyDown records the last key pressed. TextChanged runs Validate on
 * the box text and then either writes back the uppercased, truncated, hyphenated result or
 * restores the last accepted text. A reentrancy flag stops the handler's own Text writes from
 * being processed a second time. A 29-character result raises TextValidated, and anything else,
 * including rejected input, raises TextChanging. A TextBlock overlay acts as a placeholder: it is
 * hidden on focus and shown again when the box is left empty.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvanex.Controls
{
    /// <summary>
    /// InputLicenseKeyTextBox.xaml の相互作用ロジック
    /// </summary>
    public partial class InputLicenseKeyTextBox : UserControl
    {
        /// <summary>
        /// Key from the most recent PreviewKeyDown; Validate and TextChanged use it to tell
        /// deletions from additions. It keeps its value until the next key press, so changes not
        /// made by a key see the earlier key.
        /// </summary>
        private Key _lastKey = Key.None;
        /// <summary>
        /// Length of a complete key; Validate truncates to it, while TextChanged compares against a
        /// literal 29, so both must change together.
        /// </summary>
        private static int MaxLength = 29;
        /// <summary>
        /// Set while TextChanged is rewriting the box; its own Text assignments raise TextChanged
        /// again, and this flag makes those nested calls return at once.
        /// </summary>
        private bool TextBoxChanging
        {
            get
            {
                bool isLockTaken = false;
                bool result;
                try
                {
                    System.Threading.Monitor.Enter(_textBoxChangingLock, ref isLockTaken);
                    result = this._textBoxChanging;
                }
                finally
                {
                    if (isLockTaken)
                    {
                        System.Threading.Monitor.Exit(_textBoxChangingLock);
                    }
                }
                return result;
            }
            set
            {
                bool isLockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(_textBoxChangingLock, ref isLockTaken);
                    this._textBoxChanging = value;
                }
                finally
                {
                    if (isLockTaken)
                    {
                        System.Threading.Monitor.Exit(_textBoxChangingLock);
                    }
                }
            }
        }
        private bool _textBoxChanging = false;
        /// <summary>
        /// Last text that passed Validate, restored when new input is rejected; it starts empty, so
        /// a rejected first input clears the box.
        /// </summary>
        private string _previousText = string.Empty;
        private object _textBoxChangingLock = new object();

        /// <summary>
        /// ライセンスキーテキストボックス
        /// </summary>
        public string Text
        {
            get
            {
                return this.textBox.Text;
            }
            set
            {
                // Assigning here raises the inner box's TextChanged, so values set in code are
                // validated and normalized like typed ones.
                this.textBox.Text = value;
            }
        }

        /// <summary>
        /// ユーザーコントロールのコンストラクタ
        /// </summary>
        public InputLicenseKeyTextBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ライセンスキーのバリデーションを行います
        /// </summary>
        private bool Validate(ref string value)
        {
            // 英数字とハイフン以外を排除
            Regex pattern = new Regex(@"[^a-zA-Z0-9-]", RegexOptions.Compiled);
            // Rejection happens before truncation and uppercasing, so on false the ref value is
            // still the raw text, and the caller passes that text in its event.
            if (pattern.IsMatch(value))
            {
                return false;
            }

            // 桁数が29(25+ハイフン4個)を超えていたら、29桁にする
            if (value.Length > InputLicenseKeyTextBox.MaxLength)
            {
                value = value.Substring(0, InputLicenseKeyTextBox.MaxLength);
            }

            // 英数文字を大文字に統一
            value = value.ToUpper();

            // 29桁(25桁+ハイフン4個)以下の場合、
            // 5文字ごとに"-"をつける "--"になるケースがあり、チェックを行っている。
            // また、削除の場合の処理も別に行っている。
            if (value.LastIndexOf('-') != value.Length - 1)
            {
                // Deletions keep the text as left, so removing a hyphen does not put it straight
                // back; the enclosing test also skips an empty string, where LastIndexOf and
                // Length - 1 are both -1.
                if (_lastKey == Key.Back || _lastKey == Key.Delete)
                {
                    // 文字削除処理
                    return true;
                }

                // These lengths end a full group with no trailing hyphen, e.g. "ABCDE" becomes
                // "ABCDE-".
                if (value.Length == 5 || value.Length == 11 || value.Length == 17 || value.Length == 23)
                {
                    value += "-";
                }
                else if (value.Length == 6 || value.Length == 12 || value.Length == 18 || value.Length == 24)
                {
                    // One character past a group boundary with the hyphen missing, e.g. after
                    // deleting the hyphen and typing on, "ABCDEF" becomes "ABCDE-F"; only the
                    // boundary at the end of the text is looked at.
                    value = value.Insert(value.Length - 1, "-");
                }
            }

            // Any other length, e.g. 7 for "ABCDE-F", passes with only case and truncation
            // applied.
            return true;
        }

        /// <summary>
        /// プレースホルダーをクリックされた時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock block = sender as TextBlock;
            if (block == null)
            {
                return;
            }

            // Focusing the box also runs textBox_GotFocus, which hides the placeholder and selects
            // all text.
            block.Visibility = Visibility.Hidden;
            this.textBox.Focus();
        }

        /// <summary>
        /// テキストボックスがフォーカスを失った時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            // A non-empty box keeps the placeholder hidden so it does not overlap the key.
            if (String.IsNullOrEmpty(textBox.Text))
            {
                this.textBlock.Visibility = Visibility.Visible;
            }
        }

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TextBoxChanging == true)
            {
                return;
            }
            try
            {
                // Set before any Text assignment below; the finally block clears it even on an
                // early return or an exception.
                TextBoxChanging = true;

                // テキスト入力イベントは一文字ごとに呼び出されてしまうので、Handle済であれば何も行わない
                TextBox textBox = sender as TextBox;
                if (textBox == null)
                {
                    return;
                }
                if (e.Handled)
                {
                    return;
                }
                e.Handled = true;

                // テキストボックスに入力された検査対象文字列
                string txtBoxText = textBox.Text;

                // ライセンスキーのバリデーションチェック
                if (Validate(ref txtBoxText) == false)
                {
                    // バリデーション失敗

                    // 入力処理を行わなかった状態に戻す
                    textBox.Text = _previousText;

                    // カーソルを末尾に移動
                    textBox.Select(textBox.Text.Length, 0);

                    // バリデーションチェック失敗を通知
                    OnTextChanging(new InputLicenseKeyTextBoxEventArgs(txtBoxText, this));

                    return;
                }

                // バリデーション成功
                textBox.Text = txtBoxText;
                // Only accepted, normalized text is remembered, so a later rejection rolls back to
                // this exact value.
                _previousText = txtBoxText;

                // After Backspace or Delete the caret is not forced to the end.
                if (_lastKey != Key.Back && _lastKey != Key.Delete)
                {
                    // カーソルを末尾に移動
                    textBox.Select(textBox.Text.Length, 0);
                }

                // txtBox.Textの長さが29文字であれば、ライセンスキー入力完了
                if (txtBoxText.Length == 29)
                {
                    // ライセンスキー入力完了を通知
                    OnTextValidated(new InputLicenseKeyTextBoxEventArgs(txtBoxText, this));
                }
                else
                {
                    // ライセンスキー入力中
                    OnTextChanging(new InputLicenseKeyTextBoxEventArgs(txtBoxText, this));
                }
            }
            finally
            {
                TextBoxChanging = false;
            }
        }

        /// <summary>
        /// テキストボックスでキー押下された時処理
        /// </summary>
        private void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            _lastKey = e.Key;
        }

        /// <summary>
        /// Raised when the normalized text reaches 29 characters; the args carry that text and this
        /// control.
        /// </summary>
        public event EventHandler<InputLicenseKeyTextBoxEventArgs> TextValidated;
        protected virtual void OnTextValidated(InputLicenseKeyTextBoxEventArgs e)
        {
            EventHandler<InputLicenseKeyTextBoxEventArgs> handler = this.TextValidated;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raised for each accepted change shorter than 29 characters, and also for rejected input,
        /// carrying the raw rejected text.
        /// </summary>
        public event EventHandler<InputLicenseKeyTextBoxEventArgs> TextChanging;
        protected virtual void OnTextChanging(InputLicenseKeyTextBoxEventArgs e)
        {
            EventHandler<InputLicenseKeyTextBoxEventArgs> handler = this.TextChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// テキストを全で選択状態にする
        /// </summary>
        public void SelectAll()
        {
            this.textBox.SelectAll();
        }

        /// <summary>
        /// 選択する文字位置を指定する
        /// </summary>
        public void Select(int startIndex, int length)
        {
            this.textBox.Select(startIndex, length);
        }

        /// <summary>
        /// テキストボックスがフォーカスを得た時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Hidden even when text is present; textBox_LostFocus decides whether to show it
            // again.
            this.textBlock.Visibility = Visibility.Hidden;
            var textBox = e.Source as TextBox;
            if (textBox != null)
            {
                // Selecting all on focus makes typing replace an existing key.
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// クリアされて、プレースホルダーに登録済みのメッセージを表示
        /// </summary>
        public void ClearAndSetRegistered()
        {
            // Clear goes through textBox_TextChanged like any edit, so the empty text is accepted,
            // becomes the previous text, and TextChanging is raised.
            this.textBox.Clear();
            // Shows the registered message while the box is empty; focusing the box hides it
            // again.
            this.textBlock.Visibility = Visibility.Visible;
            this.textBlock.Text = "ライセンスキーは登録済です";
        }
    }
}
