using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Ralvanex.Controls
{
    /// <summary>
    /// NumericUpDown.xaml の相互作用ロジック
    /// </summary>
    public partial class NumericUpDown : UserControl
    {
        /// <summary>
        /// 今選択されている数値
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
                DependencyProperty.Register(
                    "Value",
                    typeof(double),
                    typeof(NumericUpDown),
                    new FrameworkPropertyMetadata(
                            (double)0,
                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                            new PropertyChangedCallback(OnValuablePropertyChanged),
                            new CoerceValueCallback(CoerceValue)
                    )
                );
        /// <summary>
        /// 最大値
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
                DependencyProperty.Register(
                    "Maximum",
                    typeof(double),
                    typeof(NumericUpDown),
                    new FrameworkPropertyMetadata(
                            (double)100,
                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                            new PropertyChangedCallback(OnMaximumPropertyChanged),
                            new CoerceValueCallback(CoerceMaximum)
                    )
                );
        /// <summary>
        /// 最小値です。
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
                DependencyProperty.Register(
                    "Minimum",
                    typeof(double),
                    typeof(NumericUpDown),
                    new FrameworkPropertyMetadata(
                            (double)0,
                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                            new PropertyChangedCallback(OnMininumPropertyChanged),
                            new CoerceValueCallback(CoerceMinimum)
                    )
                );
        /// <summary>
        /// ボタンのレイアウトです。
        /// </summary>
        public static readonly DependencyProperty ButtonLayoutProperty =
                DependencyProperty.Register(
                    "ButtonLayout",
                    typeof(ButtonLayouts),
                    typeof(NumericUpDown),
                    new FrameworkPropertyMetadata(
                            ButtonLayouts.Right,
                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                            new PropertyChangedCallback(OnButtonLayoutPropertyChanged),
                            new CoerceValueCallback(CoerceButtonLayout)
                    )
                );
        /// <summary>
        /// テキストボックスの横幅です。
        /// </summary>
        public static readonly DependencyProperty TextBoxWidthProperty =
                DependencyProperty.Register(
                    "TextBoxWidth",
                    typeof(double),
                    typeof(NumericUpDown),
                    new FrameworkPropertyMetadata(
                            (double)100,
                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                            new PropertyChangedCallback(OnTextBoxWidthPropertyChanged),
                            new CoerceValueCallback(CoerceTextBoxWidth)
                    )
                );
        
        /// <summary>
        /// 増減値です。
        /// </summary>
        public static readonly DependencyProperty IncrementProperty =
                DependencyProperty.Register(
                    "Increment",
                    typeof(double),
                    typeof(NumericUpDown),
                    new FrameworkPropertyMetadata(
                            (double)1,
                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                            new PropertyChangedCallback(OnIncrementPropertyChanged),
                            new CoerceValueCallback(CoerceIncrement)
                    )
                );

        /// <summary>
        /// 表示する小数部の桁数を指定します。
        /// </summary>
        public static readonly DependencyProperty DecimalPlacesProperty =
                DependencyProperty.Register(
                    "DecimalPlaces",
                    typeof(int),
                    typeof(NumericUpDown),
                    new FrameworkPropertyMetadata(
                            0,
                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                            new PropertyChangedCallback(OnDecimalPlacesPropertyChanged),
                            new CoerceValueCallback(CoerceDecimalPlaces)
                    )
                );

        /// <summary>
        /// ValueChanged イベントで使用するイベントハンドラです。
        /// </summary>
        public event ValueChangedEventHandler ValueChanged;

        /// <summary>
        /// Set while text typed into the box is applied, so that the text is not rewritten.
        /// </summary>
        private bool _isTyping;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public NumericUpDown()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 数値の最大値を取得または設定します。
        /// </summary>
        public double Maximum
        {
            get
            {
                return (double)GetValue(NumericUpDown.MaximumProperty);
            }
            set
            {
                SetValue(NumericUpDown.MaximumProperty, value);
            }
        }
        /// <summary>
        /// 数値の最小値を取得または設定します。
        /// </summary>
        public double Minimum
        {
            get
            {
                return (double)GetValue(NumericUpDown.MinimumProperty);
            }
            set
            {
                SetValue(NumericUpDown.MinimumProperty, value);
            }
        }
        /// <summary>
        /// UpDownで増減する場合の値を取得または設定します。
        /// </summary>
        public double Increment
        {
            get
            {
                return (double)GetValue(NumericUpDown.IncrementProperty);
            }
            set
            {
                SetValue(NumericUpDown.IncrementProperty, value);
            }
        }

        /// <summary>
        /// 今選択されている値です。
        /// </summary>
        public double Value
        {
            get
            {
                return (double)GetValue(NumericUpDown.ValueProperty);
            }
            set
            {
                // Setting the property raises no change callback when the coerced value equals the
                // current one. Formatting here still rewrites the text box, so an out-of-range
                // value set in code that clamps to the value already held is shown as that value.
                SetValue(NumericUpDown.ValueProperty,value);
                SetToTextBox(Value);
            }
        }
        /// <summary>
        /// テキストボックスの横幅です。
        /// </summary>
        public double TextBoxWidth
        {
            get
            {
                return (double)GetValue(NumericUpDown.TextBoxWidthProperty);
            }
            set
            {
                SetValue(NumericUpDown.TextBoxWidthProperty, value);
                // The CLR setter applies the width directly. OnTextBoxWidthPropertyChanged covers
                // bindings and styles that bypass this setter.
                SetTextBoxWidth(value);
            }
        }

        /// <summary>
        /// 表示する小数部の桁数を取得または設定します。
        /// 負の値は、0 として扱われます。
        /// 10より大きい値は、10 として扱われます。
        /// </summary>
        public int DecimalPlaces
        {
            get
            {
                return (int)GetValue(NumericUpDown.DecimalPlacesProperty);
            }
            set
            {
                SetValue(NumericUpDown.DecimalPlacesProperty, value);
            }
        }

        /// <summary>
        /// TextBoxのフォントサイズを取得または設定します。
        /// </summary>
        public int TextFontSize
        {
            get
            {
                // The double font size is truncated. For example, 12.5 reads as 12.
                return (int)(double)GetValue(TextBox.FontSizeProperty);
            }
            set
            {
                // FontSize is set on this control, not on textBox1, and reaches the children
                // through property value inheritance.
                SetValue(TextBox.FontSizeProperty, (double)value);
            }
        }

        public ButtonLayouts ButtonLayout
        {
            get
            {
                return (ButtonLayouts)GetValue(NumericUpDown.ButtonLayoutProperty);
            }
            set
            {
                SetValue(NumericUpDown.ButtonLayoutProperty,value);
            }
        }

        public string LabelText
        {
            get
            {
                // Content starts as an empty string. If SetLabelText(null) has been called,
                // ToString here throws NullReferenceException.
                return label1.Content.ToString();
            }
            set
            {
                SetLabelText(value);
            }
        }

        /// <summary>
        /// ボタンのレイアウトを表す定数です。
        /// </summary>
        public enum ButtonLayouts
        {
            /// <summary>
            /// ボタンを一番右に配置します。
            /// </summary>
            Right,
            /// <summary>
            /// ボタンを下に配置します。
            /// </summary>
            Bottom
        }

        private void ValuePlus(Object sender, RoutedEventArgs e)
        {
            // The limit is checked before stepping, and CoerceValue clamps any overshoot. For
            // example, Value 9.5, Increment 1 and Maximum 10 give 10.5, which is stored as 10.
            if(Value<Maximum){
                Value+=Increment;
            }
        }

        private void ValueMinus(Object sender, RoutedEventArgs e)
        {
            // Mirror of ValuePlus. For example, Value 0.5, Increment 1 and Minimum 0 give -0.5,
            // which is stored as 0.
            if(Value>Minimum){
                Value-=Increment;
            }
        }

        private void ValueChange(object sender, RoutedEventArgs e)
        {
            Value=((ScrollBar)sender).Value;
        }

        private void SetToTextBox(double value)
        {
            // Builds a custom numeric format with one zero per decimal place. For example,
            // DecimalPlaces 3 gives "0.000", and 1.23456 is shown as "1.235". With 0 places there
            // is no decimal point, and the value is rounded to a whole number. Text being typed
            // stays as it is until the box loses focus.
            if(_isTyping)return;
            int round=DecimalPlaces;
            string roundBit="0";
            if(round>0)
            {
                roundBit+=".";
                for(int i=0;i<round;i++)
                {
                    roundBit+="0";
                }
            }
            textBox1.Text=value.ToString(roundBit);
        }
        public void SetLabelText(string text)
        {
            label1.Content=text;
        }
        private void SetTextBoxWidth(double value)
        {
            textBox1.Width=value;
        }
        public void SetButtonLayout(ButtonLayouts layout)
        {
            // Both triangles of each button stay in its Grid. Hidden, unlike Collapsed, keeps
            // their layout space, so the button size does not change between layouts. A value
            // outside the two cases leaves the current arrangement as it is.
            switch(layout)
            {
                case ButtonLayouts.Right:
                    // Right puts the label, the box and the buttons in one row, with the buttons
                    // stacked and showing the up and down triangles.
                    mainStackPanel.Orientation=Orientation.Horizontal;
                    buttonStackPanel.Orientation = Orientation.Vertical;
                    triangleUp.Visibility=Visibility.Visible;
                    triangleDown.Visibility=Visibility.Visible;
                    triangleLeft.Visibility=Visibility.Hidden;
                    triangleRight.Visibility=Visibility.Hidden;
                    break;
                case ButtonLayouts.Bottom:
                    // Bottom stacks the label, the box and the buttons, and puts the buttons side
                    // by side with the left and right triangles.
                    mainStackPanel.Orientation=Orientation.Vertical;
                    buttonStackPanel.Orientation = Orientation.Horizontal;
                    triangleUp.Visibility=Visibility.Hidden;
                    triangleDown.Visibility=Visibility.Hidden;
                    triangleLeft.Visibility=Visibility.Visible;
                    triangleRight.Visibility=Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// 今選択されている値が変更されたときに実行されます。
        /// </summary>
        /// <param name="d">このメソッドが関連付けられている DependencyObject。</param>
        /// <param name="e">プロパティ値に関する情報を格納する、DependencyPropertyChangedEventArgs。</param>
        private static void OnValuablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown control = d as NumericUpDown;
            // Every change of the stored value is reported once, from typing, the buttons or code,
            // even when the formatted text stays the same. NewValue is the clamped result; for
            // example, typing 150 with Maximum 100 reports 100.
            if (control.ValueChanged!=null)
            {
                ValueChangedEventArgs arg=new ValueChangedEventArgs();
                arg.OldValue=e.OldValue;
                arg.NewValue=e.NewValue;
                control.ValueChanged(control, arg);
            }
            // Bindings, styles and SetValue calls skip the CLR setter, so this callback keeps the
            // text box in step for those paths.
            control.SetToTextBox((double)e.NewValue);
        }
        /// <summary>
        /// 最大値がセットされ、値がかわったときに実行されます。
        /// </summary>
        /// <param name="d">このメソッドが関連付けられている DependencyObject。</param>
        /// <param name="e">プロパティ値に関する情報を格納する、DependencyPropertyChangedEventArgs。</param>
        private static void OnMaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// 最小値がセットされ、値がかわったときに実行されます。
        /// </summary>
        /// <param name="d">このメソッドが関連付けられている DependencyObject。</param>
        /// <param name="e">プロパティ値に関する情報を格納する、DependencyPropertyChangedEventArgs。</param>
        private static void OnMininumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// 増減値がセットされ、値がかわったときに実行されます。
        /// </summary>
        /// <param name="d">このメソッドが関連付けられている DependencyObject。</param>
        /// <param name="e">プロパティ値に関する情報を格納する、DependencyPropertyChangedEventArgs。</param>
        private static void OnIncrementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// DecimalPlaces がセットされ、値が変わったときに実行されます。
        /// </summary>
        /// <param name="d">このメソッドが関連付けられている DependencyObject。</param>
        /// <param name="e">プロパティ値に関する情報を格納する、DependencyPropertyChangedEventArgs。</param>
        private static void OnDecimalPlacesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        private static void OnTextBoxWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown control = d as NumericUpDown;
            control.SetTextBoxWidth((double)e.NewValue);
        }
        private static void OnButtonLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown control=d as NumericUpDown;
            control.SetButtonLayout((ButtonLayouts)e.NewValue);
        }

        /// <summary>
        /// Valueの値を調整します。
        /// (Maximum を越える場合は、Maximum の値に、Minimum より小さい場合は、Minimum の値に調整されます。)
        /// </summary>
        /// <param name="d">このメソッドが関連付けられている DependencyObject。</param>
        /// <param name="baseValue">調整前の値。</param>
        /// <returns>再設定された値</returns>
        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            NumericUpDown numeric = d as NumericUpDown;
            double value = (double)baseValue;
            // Maximum is applied before Minimum, so if Minimum exceeds Maximum the result is
            // Minimum. For example, Minimum 5, Maximum 3 and value 4 give 3 and then 5.
            if (value >= numeric.Maximum) value = numeric.Maximum;
            if (value <= numeric.Minimum) value = numeric.Minimum;
            return value;
        }

        /// <summary>
        /// Maximum の値を調整します。
        /// </summary>
        /// <param name="d">このメソッドが関連付けられている DependencyObject。</param>
        /// <param name="baseValue">調整前の値。</param>
        /// <returns>再設定された値</returns>
        private static object CoerceMaximum(DependencyObject d, object baseValue)
        {
            return baseValue;
        }

        /// <summary>
        /// Minimum の値を調整します。
        /// </summary>
        /// <param name="d">このメソッドが関連付けられている DependencyObject。</param>
        /// <param name="baseValue">調整前の値。</param>
        /// <returns>再設定された値</returns>
        private static object CoerceMinimum(DependencyObject d, object baseValue)
        {
            return baseValue;
        }

        /// <summary>
        /// ButtonLayout の値を調整します。
        /// </summary>
        /// <param name="d">このメソッドが関連付けられている DependencyObject。</param>
        /// <param name="baseValue">調整前の値。</param>
        /// <returns>再設定された値</returns>
        private static object CoerceButtonLayout(DependencyObject d, object baseValue)
        {
            if(baseValue is ButtonLayouts)
            {
                return baseValue;
            }
            // Any base value that is not a ButtonLayouts falls back to Right, which is also the
            // default.
            return ButtonLayouts.Right;
        }

        /// <summary>
        /// TextBoxWidth の値を調整します。
        /// </summary>
        /// <param name="d">このメソッドが関連付けられている DependencyObject。</param>
        /// <param name="baseValue">調整前の値。</param>
        /// <returns>再設定された値</returns>
        private static object CoerceTextBoxWidth(DependencyObject d, object baseValue)
        {
            return baseValue;
        }

        /// <summary>
        /// 増減させる値を調整します。
        /// double 以外の場合は1,Maximum と Minimum の差を越える場合はその差,負の値は0に調整されます。
        /// </summary>
        /// <param name="d">このメソッドが関連付けられている DependencyObject。</param>
        /// <param name="baseValue">調整前の値。</param>
        /// <returns>再設定された値</returns>
        private static object CoerceIncrement(DependencyObject d, object baseValue)
        {
            if (baseValue is double)
            {
                double value = (double)baseValue;
                double max = (double)d.GetValue(NumericUpDown.MaximumProperty);
                double min = (double)d.GetValue(NumericUpDown.MinimumProperty);
                // Increment is kept between 0 and the width of the value range. For example,
                // Minimum 0, Maximum 100 and Increment 150 give 100; Minimum 5 and Increment 1
                // give 1.
                value = (value > max - min) ? max - min : value;
                value = (value < 0) ? 0 : value;
                return value;
            }
            // Any base value that is not a double becomes a step of 1.
            return (double)1;
        }

        /// <summary>
        /// DecimalPlacesに設定される値を調整します。
        /// 10より大きいときは10,負の値は0に強制されます。
        /// </summary>
        /// <param name="d">このメソッドが関連付けられている DependencyObject。</param>
        /// <param name="baseValue">調整前の値。</param>
        /// <returns>強制された値</returns>
        private static object CoerceDecimalPlaces(DependencyObject d, Object baseValue)
        {
            if (baseValue is int)
            {
                int value = (int)baseValue;
                // Clamped to 0..10. For example, 12 becomes 10 and -3 becomes 0.
                value = (value > 10) ? 10 : value;
                value = (value < 0) ? 0 : value;
                return value;
            }
            // Any base value that is not an int becomes 0.
            return 0;
        }

        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textbox=sender as TextBox;
            if(textbox==null)return;
            // Returning on already handled arguments keeps one TextChanged from being processed
            // twice along its route.
            if(e.Handled)return;
            e.Handled=true;
            double v;
            // double.TryParse and ToString(format) both use the current culture, so text written
            // by SetToTextBox parses back here.
            // Text that does not parse, including an empty box or a lone sign, leaves Value as it
            // is. The text is not rewritten while it is typed, so the caret stays in place;
            // OnValuablePropertyChanged raises ValueChanged.
            if (double.TryParse(textbox.Text, out v))
            {
                _isTyping=true;
                Value=v;
                _isTyping=false;
            }
        }

        private void textBox1_LostFocus(object sender, RoutedEventArgs e)
        {
            // The typed text, or text that did not parse, is replaced by the current Value in its
            // display format.
            SetToTextBox(Value);
        }
    }
}
