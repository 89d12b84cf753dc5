/*
 * Holds the settings and live state of one desktop alert as a plain property bag. It covers the
 * kind of alert, the window that shows it and that window's handle, and its position and size. It
 * also holds the title, text, image and back colour, whether the alert is showing, and two
 * parallel sets of four timing numbers, one for the fade-out animation and one for the slide
 * animation. Every property reads and writes its backing field directly, with no checks, events or
 * links between fields, so callers must keep related values consistent themselves.
 */
using System;
using System.Drawing;
using System.ComponentModel;

namespace ActiveXLibrary
{
    /// <summary>
    /// No field has an initializer, so a new instance starts with framework defaults: a null
    /// window, title, text and image, an IntPtr.Zero handle, point (0,0), an empty size,
    /// Color.Empty, IsShow false and every timing value 0.
    /// </summary>
    [Description("提示信息")]
    public class AlertClass
    {
        /// <summary>
        /// Until assigned, the alert type is whichever MessageType member has the value 0.
        /// </summary>
        private MessageType n_Type;
        /// <summary>
        /// 通知类型
        /// </summary>
        public MessageType Win_Type
        {
            get
            {
                return n_Type;
            }
            set
            {
                n_Type = value;
            }
        }
        private AnimationLibrary.TimeAnimationTypes n_TimeAnimationTypes;
        /// <summary>
        ///动画类型
        /// </summary>
        public AnimationLibrary.TimeAnimationTypes Type
        {
            get
            {
                return n_TimeAnimationTypes;
            }
            set
            {
                n_TimeAnimationTypes = value;
            }
        }
        /// <summary>
        /// Stored separately from Win, so assigning a window does not update this handle; the two
        /// can disagree unless the caller sets both.
        /// </summary>
        private IntPtr n_Handle;
        /// <summary>
        /// 窗体句柄
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                return n_Handle;
            }
            set
            {
                n_Handle = value;
            }
        }
        /// <summary>
        /// Kept only as a reference; this class never creates, shows or disposes the window.
        /// </summary>
        private DesktopAlertWindow n_DesktopAlertWindow;
        /// <summary>
        /// 窗体存储
        /// </summary>
        public DesktopAlertWindow Win
        {
            get
            {
                return n_DesktopAlertWindow;
            }
            set
            {
                n_DesktopAlertWindow = value;
            }
        }
        private Point n_WindowLocation;
        /// <summary>
        /// 窗体显示位置
        /// </summary>
        public Point Win_Location
        {
            get
            {
                return n_WindowLocation;
            }
            set
            {
                n_WindowLocation = value;
            }
        }
        private Size n_WindowSize;
        /// <summary>
        /// 窗体大小
        /// </summary>
        public Size Win_Size
        {
            get
            {
                return n_WindowSize;
            }
            set
            {
                n_WindowSize = value;
            }
        }
        private string n_DesktopAlertTitle;
        /// <summary>
        /// 通知标题
        /// </summary> 
        public string Title
        {
            get
            {
                return n_DesktopAlertTitle;
            }
            set
            {
                n_DesktopAlertTitle = value;
            }
        }
        private string n_DesktopAlertText;
        /// <summary>
        /// 通知内容
        /// </summary>
        public string Text
        {
            get
            {
                return n_DesktopAlertText;
            }
            set
            {
                n_DesktopAlertText = value;
            }
        }
        private Image n_DesktopAlertImage;
        /// <summary>
        /// 通知图片
        /// </summary>
        public Image Image
        {
            get
            {
                return n_DesktopAlertImage;
            }
            set
            {
                n_DesktopAlertImage = value;
            }
        }

        private Color n_DesktopAlertBackColor;
        /// <summary>
        /// 背景颜色
        /// </summary>
        public Color BackColor
        {
            get
            {
                return n_DesktopAlertBackColor;
            }
            set
            {
                n_DesktopAlertBackColor = value;
            }
        }
        /// <summary>
        /// Only a flag: setting it does not show or hide Win by itself.
        /// </summary>
        private bool n_IsShow;
        /// <summary>
        ///是否显示
        /// </summary>
        public bool IsShow
        {
            get
            {
                return n_IsShow;
            }
            set
            {
                n_IsShow = value;
            }
        }

        /// <summary>
        /// The four Close_ values form one fade-out state. Nothing in this class advances usedTime
        /// or compares it with allTime, so whatever runs the animation must write these values back
        /// at each step.
        /// </summary>
        private double n_Close_origin;
        /// <summary>
        /// 淡出动画_光标显示位置
        /// </summary>
        public double Close_origin
        {
            get
            {
                return n_Close_origin;
            }
            set
            {
                n_Close_origin = value;
            }
        }
        private double n_Close_transform;
        /// <summary>
        /// 淡出动画_变化值
        /// </summary>
        public double Close_transform
        {
            get
            {
                return n_Close_transform;
            }
            set
            {
                n_Close_transform = value;
            }
        }
        private double n_Close_usedTime;
        /// <summary>
        /// 淡出动画_上一次动画采样时的时间戳
        /// </summary>
        public double Close_usedTime
        {
            get
            {
                return n_Close_usedTime;
            }
            set
            {
                n_Close_usedTime = value;
            }
        }
        private double n_Close_allTime;
        /// <summary>
        /// 淡出动画_持续时间
        /// </summary>
        public double Close_allTime
        {
            get
            {
                return n_Close_allTime;
            }
            set
            {
                n_Close_allTime = value;
            }
        }
        /// <summary>
        /// Mirrors the Close_ group for the slide animation. The two groups share no fields, so
        /// fade and slide timings are set and advanced independently.
        /// </summary>
        private double n_Slide_origin;
        /// <summary>
        /// 滑动动画_光标显示位置
        /// </summary>
        public double Slide_origin
        {
            get
            {
                return n_Slide_origin;
            }
            set
            {
                n_Slide_origin = value;
            }
        }
        private double n_Slide_transform;
        /// <summary>
        /// 滑动动画_变化值
        /// </summary>
        public double Slide_transform
        {
            get
            {
                return n_Slide_transform;
            }
            set
            {
                n_Slide_transform = value;
            }
        }
        private double n_Slide_usedTime;
        /// <summary>
        /// 滑动动画_上一次动画采样时的时间戳
        /// </summary>
        public double Slide_usedTime
        {
            get
            {
                return n_Slide_usedTime;
            }
            set
            {
                n_Slide_usedTime = value;
            }
        }
        private double n_Slide_allTime;
        /// <summary>
        /// 滑动动画_持续时间
        /// </summary>
        public double Slide_allTime
        {
            get
            {
                return n_Slide_allTime;
            }
            set
            {
                n_Slide_allTime = value;
            }
        }



        /// <summary>
        /// Empty, so every field keeps its default until the caller assigns it; Win, Handle and the
        /// timing values must be set before any code reads them.
        /// </summary>
        public AlertClass()
        {

        }

    }
}
