/*
 * Draws a given element over a drag source control and moves it by an offset that the caller sets.
 * The constructor attaches the adorner to the control's adorner layer. SetOffset stores a new
 * position and asks the layer to re-query GetDesiredTransform, which adds a translation built from
 * that offset. Measure and arrange pass straight through to the hosted element, which is reported
 * as the only visual child.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

/// <summary>
/// This class controls the on screen representation of dragged objects.
/// </summary>
internal sealed class DragAdorner : Adorner
    {
        private AdornerLayer _adornerLayer;

        private UIElement _uiElement;

        private Point _offset;

        public DragAdorner(UIElement dragControl, UIElement uiElement)
            : base(dragControl)
            {
                // dragControl must have an adorner layer among its ancestors, because
                // GetAdornerLayer returns null otherwise.
                this._adornerLayer = AdornerLayer.GetAdornerLayer((Visual)dragControl);
                this._adornerLayer.Add(this);

                this._uiElement = uiElement;
                // Keeps the adorner out of hit testing so mouse input reaches the elements under
                // the dragged image.
                this.IsHitTestVisible = false;
            }

        public Point GetOffset()
            {
                return this._offset;
            }

        public void SetOffset(Point offset)
            {
                if (this._offset != offset)
                    {
                        this._offset = offset;

                        // Equal offsets skip this call, so repeated positions do not trigger
                        // another layout pass.
                        this._adornerLayer.Update(this.AdornedElement);
                    }
            }

        public void Detach()
            {
                this._adornerLayer.Remove(this);
            }

        protected override Size ArrangeOverride(Size finalSize)
            {
                this._uiElement.Arrange(new Rect(finalSize));
                return finalSize;
            }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
            {
                var result = new GeneralTransformGroup();
                result.Children.Add(base.GetDesiredTransform(transform));
                // Places the element 4 units up and left of the offset, so an offset of (100, 50)
                // gives a translation of (96, 46).
                result.Children.Add(new TranslateTransform(this.GetOffset().X - _DragScale, this.GetOffset().Y - _DragScale));

                return result;
            }

        protected override Visual GetVisualChild(int index)
            {
                return this._uiElement;
            }

        protected override Size MeasureOverride(Size constraint)
            {
                this._uiElement.Measure(constraint);
                return this._uiElement.DesiredSize;
            }

        protected override int VisualChildrenCount
            {
                get
                    {
                        return 1;
                    }
            }
        #region Constants

        private const double _DragScale = 4.0;

        #endregion
    }
