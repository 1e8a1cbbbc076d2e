// Stand-in for the third-party WPF crop-frame adorner DAP.Adorners.CroppingAdorner, which no
// package registry serves. Written from its callers in WpfPanel3 (PreviewUI): the
// (UIElement, Rect) constructor, ClippingRectangle, Fill and the CropChanged event. It draws the
// frame on the adorned element, shades the area outside it with Fill, and lets the user resize the
// frame by its corner handles; PreviewUI moves the frame itself by dragging inside it.
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace DAP.Adorners
{
    public class CroppingAdorner : Adorner
    {
        public static readonly RoutedEvent CropChangedEvent = EventManager.RegisterRoutedEvent(
            "CropChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CroppingAdorner));

        private const double MinSize = 10;
        private readonly VisualCollection _visuals;
        // Handles in the order top-left, top-right, bottom-right, bottom-left.
        private readonly Thumb[] _thumbs = new Thumb[4];
        private Rect _rcClip;
        private Brush _fill = new SolidColorBrush(Color.FromArgb(110, 0, 0, 0));

        public CroppingAdorner(UIElement adornedElement, Rect rcInit) : base(adornedElement)
        {
            _visuals = new VisualCollection(this);
            _rcClip = rcInit;
            for (int i = 0; i < _thumbs.Length; i++)
            {
                Thumb thumb = new Thumb { Width = 8, Height = 8, Cursor = (i % 2 == 0) ? Cursors.SizeNWSE : Cursors.SizeNESW };
                int corner = i;
                thumb.DragDelta += (s, e) => ResizeFrom(corner, e.HorizontalChange, e.VerticalChange);
                _thumbs[i] = thumb;
                _visuals.Add(thumb);
            }
        }

        public event RoutedEventHandler CropChanged
        {
            add { AddHandler(CropChangedEvent, value); }
            remove { RemoveHandler(CropChangedEvent, value); }
        }

        /// <summary>The frame, in the adorned element's coordinates.</summary>
        public Rect ClippingRectangle
        {
            get { return _rcClip; }
        }

        /// <summary>The brush that shades the element outside the frame.</summary>
        public Brush Fill
        {
            get { return _fill; }
            set { _fill = value; InvalidateVisual(); }
        }

        /// <summary>
        /// Moves the dragged corner by the given change, keeping the opposite corner fixed, the
        /// frame inside the element and at least MinSize wide and high.
        /// </summary>
        private void ResizeFrom(int corner, double dx, double dy)
        {
            Size size = AdornedElement.RenderSize;
            double left = _rcClip.Left, top = _rcClip.Top, right = _rcClip.Right, bottom = _rcClip.Bottom;
            if (corner == 0 || corner == 3)
                left = Math.Max(0, Math.Min(left + dx, right - MinSize));
            else
                right = Math.Min(size.Width, Math.Max(right + dx, left + MinSize));
            if (corner == 0 || corner == 1)
                top = Math.Max(0, Math.Min(top + dy, bottom - MinSize));
            else
                bottom = Math.Min(size.Height, Math.Max(bottom + dy, top + MinSize));
            _rcClip = new Rect(left, top, right - left, bottom - top);
            InvalidateArrange();
            InvalidateVisual();
            RaiseEvent(new RoutedEventArgs(CropChangedEvent, this));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Point[] corners = { _rcClip.TopLeft, _rcClip.TopRight, _rcClip.BottomRight, _rcClip.BottomLeft };
            for (int i = 0; i < _thumbs.Length; i++)
            {
                _thumbs[i].Arrange(new Rect(corners[i].X - 4, corners[i].Y - 4, 8, 8));
            }
            return finalSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Only the shade outside the frame and its outline are drawn, so a press inside the
            // frame falls through to the adorned element.
            Rect rcElement = new Rect(AdornedElement.RenderSize);
            Geometry outside = new CombinedGeometry(GeometryCombineMode.Exclude,
                new RectangleGeometry(rcElement), new RectangleGeometry(_rcClip));
            drawingContext.DrawGeometry(_fill, null, outside);
            drawingContext.DrawRectangle(null, new Pen(Brushes.White, 1), _rcClip);
        }

        protected override int VisualChildrenCount
        {
            get { return _visuals.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }
    }
}
