using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.Olap
{
    /// <summary>
    /// One printed page: a header and a footer, each with left, centre and right text and an optional separator
    /// line, around the content (a grid page or the chart) scaled by <see cref="Stretch"/>. The look is the
    /// template in Themes/generic.xaml.
    /// </summary>
    public class PrintPageTemplate : ContentControl
    {
        /// <summary>Identifies the <see cref="Stretch"/> dependency property.</summary>
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register(
            "Stretch", typeof(Stretch), typeof(PrintPageTemplate), new PropertyMetadata(Stretch.Uniform));

        /// <summary>Identifies the <see cref="HeaderLeft"/> dependency property.</summary>
        public static readonly DependencyProperty HeaderLeftProperty = RegisterText("HeaderLeft");

        /// <summary>Identifies the <see cref="HeaderCenter"/> dependency property.</summary>
        public static readonly DependencyProperty HeaderCenterProperty = RegisterText("HeaderCenter");

        /// <summary>Identifies the <see cref="HeaderRight"/> dependency property.</summary>
        public static readonly DependencyProperty HeaderRightProperty = RegisterText("HeaderRight");

        /// <summary>Identifies the <see cref="FooterLeft"/> dependency property.</summary>
        public static readonly DependencyProperty FooterLeftProperty = RegisterText("FooterLeft");

        /// <summary>Identifies the <see cref="FooterCenter"/> dependency property.</summary>
        public static readonly DependencyProperty FooterCenterProperty = RegisterText("FooterCenter");

        /// <summary>Identifies the <see cref="FooterRight"/> dependency property.</summary>
        public static readonly DependencyProperty FooterRightProperty = RegisterText("FooterRight");

        /// <summary>Identifies the <see cref="ShowHeaderSeparator"/> dependency property.</summary>
        public static readonly DependencyProperty ShowHeaderSeparatorProperty = DependencyProperty.Register(
            "ShowHeaderSeparator", typeof(bool), typeof(PrintPageTemplate), new PropertyMetadata(true));

        /// <summary>Identifies the <see cref="ShowFooterSeparator"/> dependency property.</summary>
        public static readonly DependencyProperty ShowFooterSeparatorProperty = DependencyProperty.Register(
            "ShowFooterSeparator", typeof(bool), typeof(PrintPageTemplate), new PropertyMetadata(true));

        static PrintPageTemplate()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PrintPageTemplate), new FrameworkPropertyMetadata(typeof(PrintPageTemplate)));
        }

        static DependencyProperty RegisterText(string name)
        {
            return DependencyProperty.Register(name, typeof(string), typeof(PrintPageTemplate), new PropertyMetadata(string.Empty));
        }

        /// <summary>Gets or sets how the content is scaled to the page.</summary>
        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        /// <summary>Gets or sets the left header text.</summary>
        public string HeaderLeft
        {
            get { return (string)GetValue(HeaderLeftProperty); }
            set { SetValue(HeaderLeftProperty, value); }
        }

        /// <summary>Gets or sets the centre header text.</summary>
        public string HeaderCenter
        {
            get { return (string)GetValue(HeaderCenterProperty); }
            set { SetValue(HeaderCenterProperty, value); }
        }

        /// <summary>Gets or sets the right header text.</summary>
        public string HeaderRight
        {
            get { return (string)GetValue(HeaderRightProperty); }
            set { SetValue(HeaderRightProperty, value); }
        }

        /// <summary>Gets or sets the left footer text.</summary>
        public string FooterLeft
        {
            get { return (string)GetValue(FooterLeftProperty); }
            set { SetValue(FooterLeftProperty, value); }
        }

        /// <summary>Gets or sets the centre footer text.</summary>
        public string FooterCenter
        {
            get { return (string)GetValue(FooterCenterProperty); }
            set { SetValue(FooterCenterProperty, value); }
        }

        /// <summary>Gets or sets the right footer text.</summary>
        public string FooterRight
        {
            get { return (string)GetValue(FooterRightProperty); }
            set { SetValue(FooterRightProperty, value); }
        }

        /// <summary>Gets or sets whether a line separates the header from the content.</summary>
        public bool ShowHeaderSeparator
        {
            get { return (bool)GetValue(ShowHeaderSeparatorProperty); }
            set { SetValue(ShowHeaderSeparatorProperty, value); }
        }

        /// <summary>Gets or sets whether a line separates the footer from the content.</summary>
        public bool ShowFooterSeparator
        {
            get { return (bool)GetValue(ShowFooterSeparatorProperty); }
            set { SetValue(ShowFooterSeparatorProperty, value); }
        }
    }
}
