/*
 * Builds one clickable app icon: an image, a title and a close box stacked on an inner
 * ShakeCanvas, with a scale transform and a rotate transform on the item itself. The pointer
 * handlers run a small state machine. In normal mode a press dims the icon and starts a 100 ms
 * timer; once its ticks reach PressShakeDelay, the icon grows and AnimationsHelper.StartShakeItems
 * is called. In shake mode a press anchors a drag that moves the item through Canvas.Left and
 * Canvas.Top. Owners hear about clicks, moves and removals through the four Item events, and
 * switch shake mode with StartShakeMode and StopShakeMode.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Browser;

namespace zalsafen {
    public class ButtonItem : BaseCanvas {
        private Image ImageItem;
        public Image ImageClose;
        private Image ImageShadow;
        private Image ImageInvertedShadow;
        public TextBlock TextTitle;
        /// <summary>
        /// Last pointer position in the parent's coordinates during a drag. An X of 0 or -1 means
        /// there is no anchor yet, and the next MouseMove takes a fresh one.
        /// </summary>
        private Point m_pointCurrent;
        private System.Windows.Threading.DispatcherTimer m_timerPressed;
        /// <summary>
        /// Counts 100 ms timer ticks while the icon is held down, for comparison with
        /// PressShakeDelay.
        /// </summary>
        private int m_iPressedCount;
        /// <summary>
        /// True from a press on the close box until its release, so MouseEnter re-dims the box only
        /// while that press is still held.
        /// </summary>
        private bool m_bCloseDown;
        /// <summary>
        /// Bitmap loaded from appInfo.iconPath; MakeGray(false) and OrgBmpImage both return this
        /// one.
        /// </summary>
        private BitmapImage SourceOrg;
        /// <summary>
        /// The item's RenderTransform. Child 0 is the ScaleTransform that ScaleTo looks up by index
        /// and child 1 a RotateTransform, so this order must stay.
        /// </summary>
        private TransformGroup m_trGroup;
        /// <summary>
        /// Scale the item was last sent to; ScaleTo starts its next animation from this value.
        /// </summary>
        private double m_fScale;

        public ButtonItem() { }
        public ButtonItem(int nID, string sTitle, int itemIndex, int pageIndex, bool canDel, AppInfo appInfo ) {
            ControlID = nID;
            ItemIndex = itemIndex;
            PageIndex = pageIndex;
            CanDelete = canDel;
            this.BindAppInfo = appInfo;

            IsInShaking = false;
            IsInDownloading = false;
            IsInDraging = false;
            IsMouseCaptured = false;

            m_pointCurrent.X = m_pointCurrent.Y = 0;
            ItemLButtonDown = null;
            ItemLButtonUp = null;
            ItemMouseMove = null;
            ItemRemove = null;

            m_iPressedCount = 0;
            // The press timer is created once here and is started only by a press in normal mode.
            m_timerPressed = new System.Windows.Threading.DispatcherTimer();
            m_timerPressed.Interval = TimeSpan.FromMilliseconds(100);
            m_timerPressed.Tick += new EventHandler(m_timerPressed_Tick);

            m_trGroup = new TransformGroup();
            ScaleTransform st = new ScaleTransform();
            // The shake rotation does not use this group; InitShakeFrames gives ShakeCanvas its
            // own RotateTransform.
            RotateTransform rt = new RotateTransform();
            m_trGroup.Children.Add(st);
            m_trGroup.Children.Add(rt);            
            this.RenderTransform = m_trGroup;
            this.m_fScale = 1.0;
            
            //--- load btn image
            BIInfo bi = UtilAPI.GetBIInfo(appInfo.iconPath, appInfo.imgWidth, appInfo.imgHeight);
            SourceOrg = bi.bi;            

            ImageItem = new System.Windows.Controls.Image() {
                Stretch = Stretch.UniformToFill,
                Opacity = 1.0d,
                Source = SourceOrg,
                Width = PelrevoSettings.ListItemImageWidth,
                Height = PelrevoSettings.ListItemImageHeight,                                                               
                Margin = new Thickness(0, 0, 0, 0)
            };
            // Z-order inside ShakeCanvas: the icon is at 100, the close box at 101 above it, and
            // the inverted shadow at 0 below both.
            Canvas.SetZIndex(ImageItem, 100);

            //--- create a close box
            ImageClose = new Image() {
                Stretch = Stretch.Uniform,
                Source = DataCommon.InfoRemove.bi,
                Width = DataCommon.InfoRemove.width,
                Height = DataCommon.InfoRemove.height,
                Margin = new Thickness(-DataCommon.InfoRemove.width / 2 + 3, -DataCommon.InfoRemove.height / 2 + 3, 0, 0),
                Visibility = System.Windows.Visibility.Collapsed
            };
            // The close box starts collapsed. Its negative margins, half its size less 3, push it
            // up and left over the icon's top-left corner, so a 30 px box gets a margin of -12.
            ImageClose.MouseLeftButtonDown += new MouseButtonEventHandler(IamgeClose_MouseLeftButtonDown);
            ImageClose.MouseLeftButtonUp += new MouseButtonEventHandler(ImageClose_MouseLeftButtonUp);
            ImageClose.MouseEnter += new MouseEventHandler(ImageClose_MouseEnter);
            ImageClose.MouseLeave += new MouseEventHandler(ImageClose_MouseLeave);
            
            Canvas.SetZIndex(ImageClose, 101);

            // Width is set here because the title margin below is computed from this.Width.
            Width = ImageItem.Width;

            //--- load text
            string strNewText = UtilAPI.GetDotString(sTitle, 39, 29, 10);
            // ItemText keeps the full title, which IsSuiteKey searches, while the TextBlock shows
            // the string returned by UtilAPI.GetDotString.
            ItemText = sTitle;
            TextTitle = new TextBlock();
            TextTitle.FontSize = 12;
            TextTitle.Text = strNewText;
            TextTitle.Foreground = new SolidColorBrush(PelrevoSettings.ClrDesktopItemText);
            TextTitle.TextAlignment = TextAlignment.Center;
            TextTitle.TextWrapping = TextWrapping.Wrap;
            TextTitle.Height = 2 * TextTitle.ActualHeight;
            // The title is 40 px wider than the icon and is centred under it by the margin below.
            // With a 60 px icon the title is 100 wide with a left margin of 30 - 50 = -20, so it
            // overhangs 20 px on each side; it sits 5 px below the icon.
            TextTitle.Width = ImageItem.Width + 40;
                        
            //--- text magin
            TextTitle.Margin = new Thickness(this.Width/2 - TextTitle.Width/2, ImageItem.Height + 5, 0, 0);

            //--- this window & image must have a common aspect
            Height = ImageItem.Height;
            // The item is the size of the icon, so the title and the close box lie partly outside
            // the item's own bounds.
            Width = ImageItem.Width;

            //--- shadow for big image, a white line
            ImageShadow = new Image() {
                Stretch = Stretch.Fill,
                Source = DataCommon.InfoListItemShadow.bi,
                Width = DataCommon.InfoListItemShadow.width,
                Height = DataCommon.InfoListItemShadow.height,
                Margin = new Thickness((this.Width - DataCommon.InfoListItemShadow.width) / 2, (this.Height - DataCommon.InfoListItemShadow.height) / 2 + 10, 0, 0)
            };

            // ShakeCanvas holds the visible parts; InitShakeFrames rotates it separately from the
            // item's own scale transform.
            ShakeCanvas = new System.Windows.Controls.Canvas() {
                Width = Width,
                Height = Height
            };

            // ValidHotRect spans the icon plus the title's ActualHeight below it.
            Rect rcValid = new Rect();
            rcValid.X = ImageItem.Margin.Left;
            rcValid.Y = ImageItem.Margin.Top;
            rcValid.Width = ImageItem.Width;
            rcValid.Height = ImageItem.Height + TextTitle.ActualHeight;
            ValidHotRect = rcValid;

            ShakeCanvas.Children.Add(ImageItem);
            ShakeCanvas.Children.Add(TextTitle);
            ShakeCanvas.Children.Add(ImageClose);

            // --- add all kids into parent, must all into atfer getting ActualHeight of the item, 

            this.Children.Add(ShakeCanvas);

            TextTitle.Cursor = Cursors.Hand;
            ImageItem.Cursor = Cursors.Hand;
            ImageClose.Cursor = Cursors.Hand;

            // InitShakeFrames reads Width, Height and ShakeCanvas, so it has to run after they are
            // set.
            InitShakeFrames();
            this.MouseLeftButtonDown += new MouseButtonEventHandler(ListItem_MouseLeftButtonDown);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(ListItem_MouseLeftButtonUp);            
            this.MouseMove += new MouseEventHandler(ListItem_MouseMove);
            this.MouseLeave += new MouseEventHandler(ListItem_MouseLeave);
            UtilAPI.AddTestRC(this, System.Windows.Media.Colors.Green);
        }

        /// <summary>
        /// Leaving the close box always resets it to full opacity, which
        /// ImageClose_MouseLeftButtonUp reads as the pointer having left.
        /// </summary>
        void ImageClose_MouseLeave(object sender, MouseEventArgs e) {
            ImageClose.Opacity = 1.0;            
        }

        /// <summary>
        /// Re-dims the close box on re-entry only while the press that began on it is still held.
        /// </summary>
        void ImageClose_MouseEnter(object sender, MouseEventArgs e) {
            if (m_bCloseDown) {
                ImageClose.Opacity = 0.5;
            }
        }

        /// <summary>
        /// 前提是必须得先缩小按钮的有效区，例如boxItem的大小应当比Image大十个像素
        /// 这种方法的缺点在于，当鼠标快速移出item window时，无法得到很及时的间隔判定，导致关闭不能及件关闭。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ImageClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // Marking the event handled stops it from bubbling to this item's own button-up
            // handler.
            e.Handled = true;
            m_bCloseDown = false;
            // Removal needs shake mode, no drag, and an opacity still at 0.5, meaning the press
            // began on the close box and the pointer is still over it. ItemRemove is then raised
            // with this item.
            if (this.IsInShaking && !this.IsInDraging && ImageClose.Opacity <= 0.5) {
                ItemEvent evt = new ItemEvent(this);
                e.Handled = true;
                if (ItemRemove != null) {
                    ItemRemove(this, evt);
                }
            } else {
                ImageClose.ReleaseMouseCapture();
            }              
        }

        /// <summary>
        /// Capturing the mouse lets the close box receive the release even if the pointer moves off
        /// it first.
        /// </summary>
        void IamgeClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            e.Handled = true;
            m_bCloseDown = true;
            ImageClose.Opacity = 0.5;
            ImageClose.CaptureMouse();
        }

        /// <remarks>
        /// When mouse mes out of this window, if we are in mousemove state, restore normal state
        /// </remarks>        
        void ListItem_MouseLeave(object sender, MouseEventArgs e) {
            // A drag keeps its state when the pointer leaves. Otherwise the press is dropped:
            // scale and opacity return to normal, the press timer stops and the anchor is cleared
            // to -1.
            if (!IsInDraging) {
                ScaleTo(1);
                Dark(1.0);
                m_timerPressed.Stop();
                IsMouseCaptured = false;
                m_pointCurrent.X = m_pointCurrent.Y = -1;
                this.ReleaseMouseCapture();
            }            
        }

        void ListItem_MouseMove(object sender, MouseEventArgs e) {            
            // A move while the mouse is captured in shake mode turns the press into a drag.
            // IsInDraging stays set until a button-up or DoReset clears it.
            if (IsMouseCaptured && IsInShaking) {
                IsInDraging = true;
            }

            if (IsInDraging) {
                // With no anchor yet, the current point becomes the anchor, so the first move
                // shifts the item by zero.
                if (m_pointCurrent.X <= 0)
                    m_pointCurrent = e.GetPosition(this.Parent as FrameworkElement);

                Point pt = e.GetPosition(this.Parent as FrameworkElement);
                // The item moves by the pointer's change since the last event. A move from (100,
                // 50) to (110, 45) adds 10 to Canvas.Left and -5 to Canvas.Top, and the anchor
                // becomes (110, 45).
                double xAxisOffset = pt.X - m_pointCurrent.X;
                double YAxisOffset = pt.Y - m_pointCurrent.Y;
                double left = xAxisOffset + (double)this.GetValue(Canvas.LeftProperty);
                double top = YAxisOffset + (double)this.GetValue(Canvas.TopProperty);
                this.SetValue(Canvas.LeftProperty, left);
                this.SetValue(Canvas.TopProperty, top);
                m_pointCurrent = pt;

                // ItemMouseMove fires on every drag step, after the item has moved.
                ItemEvent evt = new ItemEvent(this);
                if (this.ItemMouseMove != null) {
                    this.ItemMouseMove(this, evt);
                }
            }
        }

        void ListItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // The Z-index drops back to 0 on every release, even one that follows no accepted
            // press.
            Canvas.SetZIndex(this, 0);
            // Only a release that follows a press accepted by ListItem_MouseLeftButtonDown goes
            // further.
            if (!IsMouseCaptured) 
                return;

            // Undoes the press feedback and the drag anchor in the same way as MouseLeave.
            ScaleTo(1);
            Dark(1.0);
            m_timerPressed.Stop();
            IsMouseCaptured = false;
            m_pointCurrent.X = m_pointCurrent.Y = - 1;
            this.ReleaseMouseCapture();
            
            if (IsInDraging)
                IsInDraging = false;

            // ItemLButtonUp is considered only when the release lands on the icon or the title.
            if (e.OriginalSource == ImageItem || e.OriginalSource == TextTitle) {
                ItemEvent evt = new ItemEvent(this);
                if (this.ItemLButtonUp != null && !IsInDraging) {
            
                    this.ItemLButtonUp(this, evt);
                }
            }
        }

        /// <summary>
        /// 每100ms来到这里一次，检测当前按下的时间；如果发现已经有mouseMove，则表面处在拖动状态，需要将timer停掉，清空按下计数器。
        /// 拖拽状态在mouseUp响应之中进行管理
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_timerPressed_Tick(object sender, EventArgs e) {
            if (MainPage.UiPageManager.IsInDraging) {
                m_timerPressed.Stop();
                m_iPressedCount = 0;
            } else {
                this.m_iPressedCount++;
                double delay = PelrevoSettings.MainListSet.PressShakeDelay;
                // Ticks come every 100 ms, so a PressShakeDelay of 5 means about half a second of
                // holding. The item then grows to 1.2, the timer stops and the count resets before
                // AnimationsHelper.StartShakeItems is called with null.
                if (m_iPressedCount >= delay) {
                    MainPage.UiPageManager.IsMouseCaptured = false;
                    ScaleTo(1.2);
                    m_timerPressed.Stop();
                    m_iPressedCount = 0;
                    AnimationsHelper.StartShakeItems(null);
                }
            }

        }
        
        void ListItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {            
            // Z-index 1000 lifts the pressed item above its siblings until the release sets it
            // back to 0.
            Canvas.SetZIndex(this, 1000);
            ItemEvent evt = new ItemEvent(this);

            // Normal mode: a press on the icon or the title dims the item, raises ItemLButtonDown
            // and restarts the hold timer from a zero count.
            if (!IsInDraging && !IsInShaking) {
                if (e.OriginalSource == ImageItem || e.OriginalSource == TextTitle) {
                    Dark(0.7);
                    if (this.ItemLButtonDown != null) {
                        this.ItemLButtonDown(this, evt);
                    }
                    m_timerPressed.Stop();
                    m_iPressedCount = 0;
                    m_timerPressed.Start();
                    IsMouseCaptured = true;
                }
            } else if (IsInShaking && !IsInDraging) {
                if (e.OriginalSource == ImageItem || e.OriginalSource == TextTitle) {
                    Dark(0.7);
                    e.Handled = true;
                    ScaleTo(1.2);
                    m_pointCurrent = e.GetPosition(this.Parent as FrameworkElement);                    
                    IsMouseCaptured = true;
                }
            }
            // Capture keeps moves and the release coming to this item after the pointer leaves it.
            // Presses outside the icon and title never capture.
            if (IsMouseCaptured) {
                this.CaptureMouse();
            }            
        }

        /// <summary>
        /// user must register these event when create an item object
        /// </summary>
        public event EventHandler<ItemEvent> ItemLButtonDown;
        public event EventHandler<ItemEvent> ItemLButtonUp;
        public event EventHandler<ItemEvent> ItemMouseMove;
        public event EventHandler<ItemEvent> ItemRemove;

        public int ControlID {
            get;
            set;
        }

        /// <summary>
        /// Derived on each read from the type of the current parent.
        /// </summary>
        public ListItemType ItemType {
            get {
                if (this.Parent is ItemsPage)
                    return ListItemType.PageItem;
                else if (this.Parent is BottomTaskbar)
                    return ListItemType.BottomItem;
                else
                    return ListItemType.Other;
            }
        }

        public int ItemIndex {
            get;
            set;
        }

        public string ItemText {
            get;
            set;
        }

        public int PageIndex {
            get;
            set; 
        }

        public AppInfo BindAppInfo {
            get;
            set;
        }

        public bool CanDelete {
            get;
            set;
        }

        public bool IsInShaking {
            get;
            set;
        }

        public bool IsInDraging {
            get;
            set;
        }

        public bool IsInDownloading {
            get;
            set;
        }

        public bool IsMouseCaptured {
            get;
            set;
        }

        public BitmapImage OrgBmpImage {
            get {
                return SourceOrg;
            }
        }

        public Rect HitTestRect {
            get;
            set;
        }

        public Rect AmbientRect {
            get;
            set;
        }
                
        public Rect ValidHotRect {
            get;
            set;
        }

        public Canvas ShakeCanvas {
            get;
            set;
        }

        public string SpecialName
        {
            get;
            set;
        }

        public Image BindImage {
            get {
                return ImageItem;
            }
        }

        public string AppFolder {
            get;
            set;
        }

        /// <summary>
        /// Built by InitShakeFrames; it gets its target there but is not begun there.
        /// </summary>
        public DoubleAnimationUsingKeyFrames ShakeAnimation {
            get;
            set;
        }

        /// <summary>
        /// create a invert shadow to the icon
        /// </summary>
        public void InitInvertedShadow() {
            // Removing any existing shadow first keeps repeated calls from stacking copies.
            UnitInvertedShadow();

            ImageInvertedShadow = new Image() {
                Source = DataCommon.InfoBtnDownShadow.bi,
                Width = ImageItem.Width,
                Height = ImageItem.Height
            };
            // The shadow is the size of the icon and starts 25 px above the icon's bottom edge, so
            // the two overlap by 25 px.
            ImageInvertedShadow.Margin = new Thickness(ImageItem.Margin.Left,
                                                       ImageItem.Margin.Top + ImageItem.Height - 25,
                                                       0, 0);
            ImageInvertedShadow.Visibility = System.Windows.Visibility.Visible;
            ShakeCanvas.Children.Add(ImageInvertedShadow);
            Canvas.SetZIndex(ImageInvertedShadow, 0);
        }

        /// <summary>
        /// Swaps the displayed image and rebuilds the inverted shadow only if one already exists.
        /// SourceOrg is left unchanged.
        /// </summary>
        public void UpadteImageSRC(ImageSource src) {
            ImageItem.Source = src;           
            if (ImageInvertedShadow != null) {
                UnitInvertedShadow();
                InitInvertedShadow();           
            }
        }

        /// <summary>
        /// The new name is shown as given, without the GetDotString step the constructor applies.
        /// An UpdateAppInfo command then goes through UtilAPI.SendCommandToMfc3 with AppFolder plus
        /// ".xml" and the new path.
        /// </summary>
        public void RenameItem(string sNewPath, string sNewName) {
            BindAppInfo.appPath = sNewPath;
            this.ItemText = sNewName;
            TextTitle.Text = sNewName;

            UtilAPI.SendCommandToMfc3("UpdateAppInfo", AppFolder + ".xml", BindAppInfo.appPath);
        }

        /// <summary>
        /// Acts only during a drag. It clears the drag state and anchor and asks the parent, which
        /// must be an ILunaUiPanel, to restore the slot at ItemIndex with 300 as the second
        /// argument. It then stops the timer and undoes the press feedback.
        /// </summary>
        public void DoReset() {
            if (IsInDraging) {
                IsMouseCaptured = false;
                m_pointCurrent.X = m_pointCurrent.Y = 0;
                this.IsInDraging = false;

                (this.Parent as ILunaUiPanel).RestoreItem(this.ItemIndex, 300);

                m_timerPressed.Stop();
                Dark(1.0);
                ScaleTo(1);
            }
        }

        public void UnitInvertedShadow() {
            if (ImageInvertedShadow != null) {
                ShakeCanvas.Children.Remove(ImageInvertedShadow);
                ImageInvertedShadow = null;
            }
        }

        /// <summary>
        /// Shifts the drag anchor, so the next MouseMove measures its change from the adjusted
        /// point.
        /// </summary>
        public void OffsetDragingPoint(double x, double y) {
            m_pointCurrent.X += x;
            m_pointCurrent.Y += y;
        }

        /// <summary>
        /// Zeroing X makes the next MouseMove take a new anchor.
        /// </summary>
        public void ResetDraingPoint() {
            m_pointCurrent.X = m_pointCurrent.Y = 0;
        }

        public void ShowPngShadow() {
        }

        public void HidePngShadow() {
            ImageShadow.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Requires InitInvertedShadow to have run, since that is where ImageInvertedShadow is
        /// created.
        /// </summary>
        public void ShowInvertedShadow() {
            ImageInvertedShadow.Visibility = System.Windows.Visibility.Visible;
        }

        public void HideInvertedShadow() {
            ImageInvertedShadow.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Case-insensitive substring match on the full title: "cal" matches "Calendar".
        /// </summary>
        public bool IsSuiteKey(string sKey, bool findDesc = true) {
            if (ItemText.ToUpper().Contains(sKey.ToUpper())) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the opacity of the whole item; 0.7 dims a pressed item and 1.0 restores it.
        /// </summary>
        public void Dark(double val = 0.7) {
            this.Opacity = val;
        }

        /// <summary>
        /// create a transform animation, rebind the new.
        /// </summary>
        /// <param name="scale"></param>
        public void ScaleTo(double scale) {

            // Scales about the item's centre over 300 ms, starting from the last requested scale.
            // That value is stored at once, so a call made mid-animation starts from the earlier
            // target, not from the size on screen.
            ScaleTransform scaleTransform = m_trGroup.Children[0] as ScaleTransform;
            scaleTransform.CenterX = this.Width / 2;
            scaleTransform.CenterY = this.Height / 2;            
            
            Storyboard storyboard = new Storyboard();
            DoubleAnimation animateX = new DoubleAnimation();
            DoubleAnimation animateY = new DoubleAnimation();
            storyboard.Duration = animateX.Duration = animateY.Duration = TimeSpan.FromMilliseconds(300);
            animateX.From = m_fScale;
            animateX.To = scale;
            animateY.From = m_fScale;
            animateY.To = scale;
            
            Storyboard.SetTarget(animateX, scaleTransform);
            Storyboard.SetTarget(animateY, scaleTransform);
            Storyboard.SetTargetProperty(animateX, new PropertyPath("ScaleX"));
            Storyboard.SetTargetProperty(animateY, new PropertyPath("ScaleY"));

            storyboard.Children.Add(animateX);
            storyboard.Children.Add(animateY);
            storyboard.Begin();
            m_fScale = scale;
        }

        public void ShowShadowText() {
        }

        public void HideShadowText() {
        }

        private void InitShakeFrames() {

            // The rotation is applied to ShakeCanvas and pivots 4 px below the item's centre.
            RotateTransform rt = new RotateTransform();
            this.ShakeCanvas.RenderTransform = rt;
            rt.CenterX = Width / 2;            
            rt.CenterY = Height / 2 + 4;

            ShakeAnimation = new DoubleAnimationUsingKeyFrames();
            
            double duration = PelrevoSettings.MainListSet.ShakeSpeed;

            double degree = PelrevoSettings.MainListSet.ShakeDegree;
            Duration dr = TimeSpan.FromMilliseconds(duration);

            ShakeAnimation.Duration = dr;
            Storyboard.SetTarget(ShakeAnimation, rt);
            Storyboard.SetTargetProperty(ShakeAnimation, new PropertyPath("Angle"));
            int maxFrames = 2;
            DiscreteDoubleKeyFrame[] ddResizes = new DiscreteDoubleKeyFrame[maxFrames];
            for (int i = 0; i < maxFrames; i++) {
                ddResizes[i] = new DiscreteDoubleKeyFrame();
            }

            // Even and odd ControlIDs swing in opposite directions. With ShakeSpeed 200,
            // ShakeDegree 2 and an even ID, flag is -1, which gives angle 2 at 100 ms and -2 at
            // 200 ms; an odd ID gives -2, then 2. Discrete frames jump between the angles with no
            // easing.
            int flag = (ControlID % 2 == 0) ? -1 : 1;
            ddResizes[0].Value = -degree * flag;
            ddResizes[0].KeyTime = TimeSpan.FromMilliseconds(duration / maxFrames);
            ddResizes[1].Value = degree * flag;
            ddResizes[1].KeyTime = TimeSpan.FromMilliseconds(duration);

            for (int i = 0; i < maxFrames; i++) {
                ShakeAnimation.KeyFrames.Add(ddResizes[i]);
            }
        }

        /// <summary>
        /// Graying builds a bitmap from the image currently shown, while ungraying always returns
        /// to SourceOrg, the bitmap loaded in the constructor.
        /// </summary>
        public void MakeGray(bool toGray = true) {
            if (toGray) {
                WriteableBitmap wbm = UtilAPI.MakeGray(this.ImageItem);
                ImageItem.Source = wbm;
            } else {
                this.ImageItem.Source = SourceOrg;
            }
        }

        /// <summary>
        /// Does nothing when CanDelete is false, so the close box of such an item stays collapsed.
        /// </summary>
        public void ShowClose(bool bShow) {
            if (this.CanDelete) {
                if (bShow) {
                    ImageClose.Visibility = System.Windows.Visibility.Visible;
                } else {
                    ImageClose.Visibility = System.Windows.Visibility.Collapsed;
                }
            } else {
                return;
            }                       
        }

        /// <summary>
        /// Arrow cursors and a visible close box mark shake mode. IsInShaking switches press
        /// handling in ListItem_MouseLeftButtonDown from the hold timer to dragging.
        /// </summary>
        public void StartShakeMode() {            
            TextTitle.Cursor = Cursors.Arrow;
            ImageItem.Cursor = Cursors.Arrow;
            IsInShaking = true;
            HideShadowText();
            ShowClose(true);
        }

        /// <summary>
        /// Restores hand cursors and hides the close box; a drag already in progress is left as it
        /// is.
        /// </summary>
        public void StopShakeMode() {
            TextTitle.Cursor = Cursors.Hand;
            ImageItem.Cursor = Cursors.Hand;
            IsInShaking = false;
            ShowShadowText();
            ShowClose(false);
        }
    }
}
