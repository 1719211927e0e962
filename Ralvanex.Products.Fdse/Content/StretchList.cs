/*
 * Builds a list that pairs each WPF Stretch value with a display name from the resource file, for
 * binding to a ListBox. StretchNames holds the names as public static fields, and GetAllNames
 * reads them by reflection. StretchList turns each name back into a Stretch through GetStretch,
 * which maps an unknown name to Stretch.None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media;

namespace Ralvanex.Products.Fdse.Content
{
    /// <summary>
    /// ListBoxのItemsSourceへバインド用StretchDefinitionのリスト
    /// </summary>
    public class StretchList : List<StretchDefinition>
    {
        public StretchList( )
        {
            // Adds one entry per name GetAllNames returns, so adding a public field to
            // StretchNames adds an entry. That name must also be handled in GetStretch, or it maps
            // to None.
            foreach( string name in StretchNames.GetAllNames( ) )
            {
                this.Add( new StretchDefinition(
                     StretchNames.GetStretch( name ), name )
                );
            }
        }
    }

    public class StretchNames
    {
        public static readonly string Fill = Properties.Resources.StretchName_Fill;
        public static readonly string Uniform = Properties.Resources.StretchName_Uniform;
        public static readonly string UniformToFill = Properties.Resources.StretchName_UniformToFill;
        public static readonly string None = Properties.Resources.StretchName_None;

        public static string[ ] GetAllNames( )
        {
            // クラスパス
            Type t = typeof( StretchNames );

            // static変数を全て取得
            FieldInfo[ ] staticFieldInfo = t.GetFields( );

            // 値を取得するための配列を作成
            List<string> list = new List<string>( );

            // クラスのインスタンス
            StretchNames stretchNames = new StretchNames( );

            // GetFields without flags returns the public fields, here the four static names. For
            // static fields the instance argument is ignored, so the created instance only fills
            // the parameter.
            foreach( FieldInfo fi in staticFieldInfo )
            {
                // staticだと、第1引数にはnullを渡せばよい。
                // nullを渡さない場合はインスタンスを渡す事も出来る。
                list.Add( fi.GetValue( stretchNames ).ToString( ) );
            }

            return list.ToArray( );
        }

        public static Stretch GetStretch( string name )
        {
            // defalut値
            Stretch stretch = Stretch.None;
            // The comparison is exact and case-sensitive against the resource strings. The last
            // branch covers both the None name and any unknown name.
            if( name == Fill )
            {
                stretch = Stretch.Fill;
            }
            else if( name == Uniform )
            {
                stretch = Stretch.Uniform;
            }
            else if( name == UniformToFill )
            {
                stretch = Stretch.UniformToFill;
            }
            else
            {
                stretch = Stretch.None;
            }

            return stretch;
        }
    }

    /// <summary>
    /// 値を持っているクラス
    /// </summary>
    public class StretchDefinition
    {
        public StretchDefinition( Stretch stretch, string name )
        {
            this.Stretch = stretch;
            this.Name = name;
        }

        /// <summary>
        /// 表示領域の調整方法
        /// </summary>
        public Stretch Stretch
        {
            get;
            set;
        }

        /// <summary>
        /// 表示領域の調整方法の名称
        /// </summary>
        public string Name
        {
            get;
            set;
        }
    }
}
