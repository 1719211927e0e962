/*
 * Holds Int32 tick values for the last media switch and the last refresh of the control UI
 * display.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace Ralvanex.Products.SmartSignage
{
    /// <summary>
    /// 各自の更新処理が呼ばれた最後の時刻を格納するクラス
    /// </summary>
    internal class LastTicks
    {
        /// <summary>
        /// メディアの切り替えが最後に起こった時刻
        /// </summary>
        public Int32 MediaChanged { get; set; }
        /// <summary>
        /// 操作用UIの表示が最後に更新された時刻
        /// </summary>
        public Int32 ControlElementsShown { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LastTicks()
        {
            // Both values start at zero until an update records a time.
            MediaChanged        = 0;
            ControlElementsShown = 0;
        }
    }
}
