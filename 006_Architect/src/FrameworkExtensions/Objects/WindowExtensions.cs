/*
 * Defines attached properties for custom window chrome. Most of them only store values: the action
 * and cancel button texts (defaults "OK" and "Cancel"), the cancel and close button visibility
 * (default Collapsed), the button alignment (default Right) and the bottom background (default
 * White). Two of them add behaviour when set. LeftMouseButtonDrag makes a left press on the
 * element move the target window. ThumbDrag makes a Thumb resize the target window, with the edge
 * chosen by the Thumb's Name and each step bounded by the window's minimum and maximum size.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace Architect.FrameworkExtensions.Objects
{
    public static class WindowExtensions
    {
        #region Action Button Text Property

        public static readonly DependencyProperty ActionButtonTextProperty =
           DependencyProperty.RegisterAttached("ActionButtonText", typeof(string), typeof(WindowExtensions), new PropertyMetadata("OK"));

        public static string GetActionButtonText(this DependencyObject dpObj)
        {
            return (string)dpObj.GetValue(ActionButtonTextProperty);
        }

        public static void SetActionButtonText(this DependencyObject dpObj, string value)
        {
            dpObj.SetValue(ActionButtonTextProperty, value);
        }

        #endregion

        #region Cancel Button Text Property

        public static readonly DependencyProperty CancelButtonTextProperty =
            DependencyProperty.RegisterAttached("CancelButtonText", typeof(string), typeof(WindowExtensions), new PropertyMetadata("Cancel"));
        public static readonly DependencyProperty CancelButtonVisibilityProperty =
            DependencyProperty.RegisterAttached("CancelButtonVisibility", typeof(Visibility), typeof(WindowExtensions), new PropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty CloseButtonVisibilityProperty =
            DependencyProperty.RegisterAttached("CloseButtonVisibility", typeof(Visibility), typeof(WindowExtensions), new PropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty ButtonsAlignmentProperty =
            DependencyProperty.RegisterAttached("ButtonsAlignment", typeof(HorizontalAlignment), typeof(WindowExtensions), new PropertyMetadata(HorizontalAlignment.Right));
        public static readonly DependencyProperty BottomBackgroundProperty =
            DependencyProperty.RegisterAttached("BottomBackground", typeof(SolidColorBrush), typeof(WindowExtensions), new PropertyMetadata(Brushes.White));
        /// <summary>
        /// Holds the window to be moved; its change callback attaches the mouse handler to the
        /// element that carries the value.
        /// </summary>
        public static readonly DependencyProperty LeftMouseButtonDrag =
           DependencyProperty.RegisterAttached("LeftMouseButtonDrag", typeof(Window), typeof(WindowExtensions), new UIPropertyMetadata(null, OnLeftMouseButtonDragChanged));
        /// <summary>
        /// Holds the window to be resized; its change callback attaches the drag handler to the
        /// Thumb that carries the value.
        /// </summary>
        public static readonly DependencyProperty ThumbDragProperty =
            DependencyProperty.RegisterAttached("ThumbDrag", typeof(Window), typeof(WindowExtensions), new UIPropertyMetadata(null, OnThumbDragChanged));

        #endregion

        public static string GetCancelButtonText(this DependencyObject dpObj)
        {
            return (string)dpObj.GetValue(CancelButtonTextProperty);
        }

        public static Visibility GetCancelButtonVisibility(this DependencyObject dpObj)
        {
            return (Visibility)dpObj.GetValue(CancelButtonVisibilityProperty);
        }

        public static void SetCancelButtonVisibility(this DependencyObject dpObj, Visibility value)
        {
            dpObj.SetValue(CancelButtonVisibilityProperty, value);
        }

        public static void SetCancelButtonText(this DependencyObject dpObj, string value)
        {
            dpObj.SetValue(CancelButtonTextProperty, value);
        }

        /// <summary>
        /// Unlike the cancel accessors above, these and the remaining accessors are plain static
        /// methods and cannot be called with extension syntax.
        /// </summary>
        public static Visibility GetCloseButtonVisibility(DependencyObject dpObj)
        {
            return (Visibility)dpObj.GetValue(CloseButtonVisibilityProperty);
        }

        public static void SetCloseButtonVisibility(DependencyObject dpObj, Visibility value)
        {
            dpObj.SetValue(CloseButtonVisibilityProperty, value);
        }

        #region Buttons Alignment Property

        public static HorizontalAlignment GetButtonsAlignment(DependencyObject dpObj)
        {
            return (HorizontalAlignment)dpObj.GetValue(ButtonsAlignmentProperty);
        }

        public static void SetButtonsAlignment(DependencyObject dpObj, HorizontalAlignment value)
        {
            dpObj.SetValue(ButtonsAlignmentProperty, value);
        }

        #endregion

        #region Bottom Background Property

        public static void SetBottomBackground(DependencyObject dpObj, SolidColorBrush value)
        {
            dpObj.SetValue(BottomBackgroundProperty, value);
        }

        public static SolidColorBrush GetBottomBackground(DependencyObject dpObj)
        {
            return (SolidColorBrush)dpObj.GetValue(BottomBackgroundProperty);
        }

        #endregion

        #region Left Mouse Button Drag Property

        public static Window GetLeftMouseButtonDrag(DependencyObject dpObj)
        {
            return (Window)dpObj.GetValue(LeftMouseButtonDrag);
        }

        public static void SetLeftMouseButtonDrag(DependencyObject dpObj, Window value)
        {
            dpObj.SetValue(LeftMouseButtonDrag, value);
        }

        /// <summary>
        /// Subscribes on every value change, removing any earlier subscription first, so DragMove
        /// runs once per press.
        /// </summary>
        private static void OnLeftMouseButtonDragChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Senders that are not UIElements are left unchanged, so setting the value on them has
            // no effect.
            var element = sender as UIElement;
            if (element != null)
            {
                element.MouseLeftButtonDown -= ButtonDown;
                element.MouseLeftButtonDown += ButtonDown;
            }
        }

        private static void ButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The window is read at press time, so a later change of the value takes effect
            // without rewiring. A null value leaves the handler attached but doing nothing.
            var window = (sender as UIElement).GetValue(LeftMouseButtonDrag) as Window;
            if (window != null)
            {
                // DragMove is only valid while the left button is held, which holds here because
                // the handler runs on MouseLeftButtonDown.
                window.DragMove();
            }
        }

        #endregion

        #region Thumb Drag Property

        public static Window GetThumbDrag(DependencyObject dpObj)
        {
            return (Window)dpObj.GetValue(ThumbDragProperty);
        }

        public static void SetThumbDrag(DependencyObject dpObj, Window value)
        {
            dpObj.SetValue(ThumbDragProperty, value);
        }

        private static void OnThumbDragChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var thumb = sender as Thumb;
            if (thumb != null)
            {
                // Removing the handler before adding it keeps exactly one subscription per thumb,
                // however often the value changes, so each drag step resizes the window once.
                thumb.DragDelta -= ThumbDragDelta;
                thumb.DragDelta += ThumbDragDelta;
            }
        }

        private static void ThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            var source = sender as Thumb;

            // Read on every drag step; a null window ignores the step.
            var window = source.GetValue(ThumbDragProperty) as Window;
            if (window == null) { return; }

            double horizontalDelta = 0;
            double verticalDelta = 0;

            // The edge to move is chosen by the thumb's Name; a thumb whose Name matches none of
            // these cases does nothing. For top and left edges the size changes by the delta and
            // the position shifts by the same amount, so the opposite edge stays in place.
            switch (source.Name)
            {
                case "ThumbTop":
                    // Dragging up gives a negative VerticalChange. For example, -10 on height 400
                    // gives a new height of 410 and moves Top up by 10, so the bottom edge stays
                    // put.
                    verticalDelta = GetValidChange(window.Height, window.MinHeight, window.MaxHeight, e.VerticalChange, false);
                    window.Height -= verticalDelta;
                    window.Top += verticalDelta;
                    break;
                case "ThumbTopLeft":
                    horizontalDelta = GetValidChange(window.Width, window.MinWidth, window.MaxWidth, e.HorizontalChange, false);
                    // Each axis is checked on its own, so a step that is invalid on one axis still
                    // applies on the other.
                    verticalDelta = GetValidChange(window.Height, window.MinHeight, window.MaxHeight, e.VerticalChange, false);
                    window.Width -= horizontalDelta;
                    window.Left += horizontalDelta;
                    window.Height -= verticalDelta;
                    window.Top += verticalDelta;
                    break;
                case "ThumbBottom":
                    // For bottom and right edges only the size changes. For example, a
                    // VerticalChange of 15 on height 400 gives a height of 415.
                    verticalDelta = GetValidChange(window.Height, window.MinHeight, window.MaxHeight, e.VerticalChange, true);
                    window.Height += verticalDelta;
                    break;
                case "ThumbTopRight":
                    horizontalDelta = GetValidChange(window.Width, window.MinWidth, window.MaxWidth, e.HorizontalChange, true);
                    // Moving the right edge grows the width, while moving the top edge shrinks the
                    // height and moves Top down by the same amount.
                    verticalDelta = GetValidChange(window.Height, window.MinHeight, window.MaxHeight, e.VerticalChange, false);
                    window.Width += horizontalDelta;
                    window.Height -= verticalDelta;
                    window.Top += verticalDelta;
                    break;
                case "ThumbRight":
                    horizontalDelta = GetValidChange(window.Width, window.MinWidth, window.MaxWidth, e.HorizontalChange, true);
                    window.Width += horizontalDelta;
                    break;
                case "ThumbBottomRight":
                    horizontalDelta = GetValidChange(window.Width, window.MinWidth, window.MaxWidth, e.HorizontalChange, true);
                    verticalDelta = GetValidChange(window.Height, window.MinHeight, window.MaxHeight, e.VerticalChange, true);
                    window.Width += horizontalDelta;
                    window.Height += verticalDelta;
                    break;
                case "ThumbLeft":
                    // For example, a HorizontalChange of -10 on width 500 gives a width of 510 and
                    // moves Left left by 10, keeping the right edge fixed.
                    horizontalDelta = GetValidChange(window.Width, window.MinWidth, window.MaxWidth, e.HorizontalChange, false);
                    window.Width -= horizontalDelta;
                    window.Left += horizontalDelta;
                    break;
                case "ThumbBottomLeft":
                    horizontalDelta = GetValidChange(window.Width, window.MinWidth, window.MaxWidth, e.HorizontalChange, false);
                    // Moving the left edge keeps the right edge fixed, while the bottom edge moves
                    // freely because Top is not changed.
                    verticalDelta = GetValidChange(window.Height, window.MinHeight, window.MaxHeight, e.VerticalChange, true);
                    window.Width -= horizontalDelta;
                    window.Left += horizontalDelta;
                    window.Height += verticalDelta;
                    break;
            }
        }

        /// <summary>
        /// When increase is true, a positive change grows the size; when it is false, a positive
        /// change shrinks it. The whole change is returned if the resulting size is valid, and 0
        /// otherwise, so a step is rejected rather than clamped.
        /// </summary>
        private static double GetValidChange(double current, double min, double max, double change, bool increase = true)
        {
            var validation = increase ? current + change : current - change;
            // A result that is negative, at or below min, or at or above max is rejected,
            // including a result exactly equal to min or max. With WPF's default MaxWidth and
            // MaxHeight of infinity, only the lower bound applies.
            if (validation < 0 || validation <= min || validation >= max) { return 0; }
            return change;
        }

        #endregion
    }
}
