using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using App.Views;
using ControlCenter.ExternalAuthentication;
using Newtonsoft.Json;

internal sealed class ArrowAdorner : act
{
	private static Pen pen;

	private static PathGeometry arrowGeometry;

	static ArrowAdorner()
	{
		// Frozen resources can be shared across renders and threads without copying.
		pen = new Pen(Brushes.Gray, 2.0);
		pen.Freeze();
		LineSegment lineSegment = new LineSegment(new Point(0.0, -3.0), isStroked: false);
		lineSegment.Freeze();
		LineSegment lineSegment2 = new LineSegment(new Point(0.0, 3.0), isStroked: false);
		lineSegment2.Freeze();
		PathFigure pathFigure = new PathFigure
		{
			StartPoint = new Point(3.0, 0.0)
		};
		pathFigure.Segments.Add(lineSegment);
		pathFigure.Segments.Add(lineSegment2);
		pathFigure.Freeze();
		arrowGeometry = new PathGeometry();
		arrowGeometry.Figures.Add(pathFigure);
		arrowGeometry.Freeze();
	}

	protected override void OnRender(DrawingContext dc)
	{
		ItemsControl itemsControl = hiv().__n76a60ba2bbb18feff4f017af() as ItemsControl;
		if (itemsControl != null)
		{
			ItemsControl itemsControl2 = ((hiv().__n7b32cf69c88a6e7da16b1c5b() == null) ? itemsControl : ItemsControl.ItemsControlFromItemContainer(hiv().__n7b32cf69c88a6e7da16b1c5b()));
			// Clamped to the last item, because the drop index can be one past the end; an empty
			// list gives index -1 and no container, so nothing is drawn.
			UIElement uIElement = (UIElement)itemsControl2.ItemContainerGenerator.ContainerFromIndex(Math.Min(hiv().__n652aace5788254617e43a9c5(), itemsControl2.Items.Count - 1));
			if (uIElement != null)
			{
				Rect rect = new Rect(uIElement.TranslatePoint(default(Point), base.AdornedElement), uIElement.RenderSize);
				double num = 0.0;
				Point point;
				Point p;
				if (hiv().__n6b9a4782ebf8849c067c9a78() == Orientation.Vertical)
				{
					// Index one past the last item means the drop goes after the final item, so
					// the marker moves to that container's far edge; the clamp above keeps
					// ContainerFromIndex within range.
					if (hiv().__n652aace5788254617e43a9c5() == itemsControl2.Items.Count)
					{
						rect.Y += uIElement.RenderSize.Height;
					}
					point = new Point(rect.X, rect.Y);
					p = new Point(rect.Right, rect.Y);
				}
				else
				{
					if (hiv().__n652aace5788254617e43a9c5() == itemsControl2.Items.Count)
					{
						rect.X += uIElement.RenderSize.Width;
					}
					point = new Point(rect.X, rect.Y);
					p = new Point(rect.X, rect.Bottom);
					// In horizontal layout the marker is vertical, so both arrowheads turn by 90
					// degrees.
					num = 90.0;
				}
				dc.DrawLine(pen, point, p);
				DrawArrowHead(dc, point, num);
				// The second head is turned by 180 degrees so the two point toward each other
				// across the line.
				DrawArrowHead(dc, p, 180.0 + num);
			}
		}
	}

	private void DrawArrowHead(DrawingContext dc, Point position, double angle)
	{
		dc.PushTransform(new TranslateTransform(position.X, position.Y));
		dc.PushTransform(new RotateTransform(angle));
		dc.DrawGeometry(pen.Brush, null, arrowGeometry);
		dc.Pop();
		dc.Pop();
	}
}
