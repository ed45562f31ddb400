/*
 * Builds each step of a shape-recognition round. Each step shuffles the twelve shape names, takes
 * the first `_optionCount` of them and renders each as a 40x40 orange bitmap. Each picture is
 * paired with its name in an option view model. `CreateStep` is the override the
 * `GuessOptionGameEngine` base calls, and it relies on the base's `_optionCount`, `_optionIndexes`
 * and `GetStepDescription`. Rendering runs `CreateImage`, then `DrawShape`, then one of twelve
 * path helpers, and every helper draws inside the same 1..39 square. `MixItems` shuffles in place
 * and runs twice per step: once on the names to pick a random subset, and once on the finished
 * options to randomise display order.
 */
using TrainMemory.Core.ViewModels;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using TrainMemory.Core.Models;
using System;

namespace TrainMemory.Core.Game
{
    public class CountShapesGameEngine : GuessOptionGameEngine
    {
        /// <summary>
        /// Shuffled in place on every step, so its order carries over between steps. Each entry,
        /// lowercased, matches one case in `DrawShape`, and `_optionCount` must not exceed these 12
        /// entries or the indexer in `CreateStep` throws.
        /// </summary>
        private IList<string> _shapeNames = new List<string> { "Square", "Oval", "Circle", "Star", "Rhombus",
        "Cross", "Triangle", "Parallelogram", "Pentagon", "Arrow", "Semicircle", "Rectangle" };

        public CountShapesGameEngine(OptionGameType type, int optionCount = 9, 
            int stepsCount = 10) 
            : base(type, optionCount, stepsCount)
        {
        }

        /// <summary>
        /// Produces one step: after the first shuffle, positions 0..n-1 of `_shapeNames` become the
        /// options, each with a rendered image, and the options are then shuffled again before
        /// being wrapped with the step description.
        /// </summary>
        protected override GuessStepViewModel CreateStep()
        {
            MixItems(_shapeNames);
            var options = new List<OptionViewModel>();
            // Refilled with 0..n-1 in creation order; the indexes are recorded before the second
            // shuffle, so they do not follow the options' final positions.
            _optionIndexes.Clear();
            for (var i = 0; i < _optionCount; i++)
            {
                var option = new OptionViewModel
                {
                    Word = new Word() { OriginalText = _shapeNames[i] }
                };
                // The cast goes through the conversion SkiaSharp.Views.Forms defines from
                // `SKBitmap` to `SKBitmapImageSource`; the bitmap is not disposed here because the
                // image source keeps using it.
                option.OptionImageSource = (SKBitmapImageSource)CreateImage(_shapeNames[i]);
                options.Add(option);
                _optionIndexes.Add(i);
            }
            // Without this second shuffle the options would appear in the same order as the
            // shuffled names.
            MixItems(options);
            var step = new GuessStepViewModel
            {
                Options = options,
                StepDescription = GetStepDescription()
            };
            return step;
        }

        /// <summary>
        /// Draws into a non-opaque 40x40 bitmap through a temporary canvas. The shape's box is
        /// inset by one pixel (1..39, so 38x38) so edges are not cut at the border.
        /// </summary>
        private SKBitmap CreateImage(string shapeName)
        {
            var bitmap = new SKBitmap(40, 40, false);
            // `using var` keeps the paint alive until the method returns, after the canvas block
            // has finished drawing with it.
            using var shapeColor = new SKPaint { Style = SKPaintStyle.Fill, Color = Color.DarkOrange.ToSKColor() };
            using (var canvas = new SKCanvas(bitmap))
            {
                // `Clear()` with no colour fills with transparent, so only the shape's pixels are
                // visible.
                canvas.Clear();
                var shape = new Shape
                {
                    Rect = new SKRect(1, 1, 39, 39),
                    PaintFill = shapeColor,
                    ShapeName = shapeName
                };
                DrawShape(shape, canvas);
            }
            return bitmap;
        }

        /// <summary>
        /// Dispatches on the lowercased name, so "Star" and "star" both match; a name with no case
        /// leaves the bitmap transparent.
        /// </summary>
        private void DrawShape(Shape shape, SKCanvas canvas)
        {
            switch(shape.ShapeName.ToLower())
            {
                case "square":
                    DrawSquare(shape, canvas);
                    break;
                case "oval":
                    DrawOval(shape, canvas);
                    break;
                case "circle":
                    DrawCircle(shape, canvas);
                    break;
                case "star":
                    DrawStar(shape, canvas);
                    break;
                case "rhombus":
                    DrawRhombus(shape, canvas);
                    break;
                case "cross":
                    DrawCross(shape, canvas);
                    break;
                case "triangle":
                    DrawTriangle(shape, canvas);
                    break;
                case "parallelogram":
                    DrawParallelogram(shape, canvas);
                    break;
                case "pentagon":
                    DrawPentagon(shape, canvas);
                    break;
                case "arrow":
                    DrawArrow(shape, canvas);
                    break;
                case "semicircle":
                    DrawSemicircle(shape, canvas);
                    break;
                case "rectangle":
                    DrawRectangle(shape, canvas);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Fills the whole 38x38 box.
        /// </summary>
        private void DrawSquare(Shape shape, SKCanvas canvas)
        {
            canvas.DrawRect(shape.Rect, shape.PaintFill);
        }

        /// <summary>
        /// `Inflate(0, -8)` shrinks the box by 8 on top and bottom: 1,1,39,39 becomes 1,9,39,31, a
        /// 38x22 ellipse.
        /// </summary>
        private void DrawOval(Shape shape, SKCanvas canvas)
        {
            var rect = shape.Rect;
            rect.Inflate(0, -8);
            canvas.DrawOval(rect, shape.PaintFill);
        }

        /// <summary>
        /// Width 38 gives radius 19 and centre (20,20), a circle touching all four sides of the
        /// box.
        /// </summary>
        private void DrawCircle(Shape shape, SKCanvas canvas)
        {
            var radius = shape.Rect.Width / 2;
            var center = new SKPoint(shape.Rect.Left + radius, shape.Rect.Top + radius);
            canvas.DrawCircle(center, radius, shape.PaintFill);
        }

        /// <summary>
        /// The box is first enlarged to -4,-3,44,43 (width 48), giving radius 24 and centre
        /// (20,21). The five star tips therefore reach past the bitmap and are clipped. Connecting
        /// every second vertex of a pentagon draws a pentagram, and with the default winding fill
        /// the inner pentagon is filled too.
        /// </summary>
        private void DrawStar(Shape shape, SKCanvas canvas)
        {
            var rect = shape.Rect;
            rect.Inflate(5, 4);
            var radius = rect.Width / 2;

            var center = new SKPoint(rect.Left + radius, rect.Top + radius);
            using var path = new SKPath();

            path.MoveTo(rect.Left + radius, rect.Top);

            for (int i = 1; i < 5; i++)
            {
                // Steps of 144 degrees (4π/5) visit every second pentagon vertex; x uses sin and y
                // uses -cos, so angle 0 is straight up and angles run clockwise on the y-down
                // canvas.
                var angle = i * 4 * Math.PI / 5;
                path.LineTo(center + new SKPoint(radius * (float)Math.Sin(angle),
                    -radius * (float)Math.Cos(angle)));
            }
            path.Close();
            canvas.DrawPath(path, shape.PaintFill);
        }

        /// <summary>
        /// `halfW` (19) also serves as the vertical midpoint because the box is square; the corners
        /// are (20,1), (39,20), (20,39) and (1,20).
        /// </summary>
        private void DrawRhombus(Shape shape, SKCanvas canvas)
        {
            var halfW = shape.Rect.Width / 2;
            using var path = new SKPath();
            path.MoveTo(shape.Rect.Left + halfW, shape.Rect.Top);
            path.LineTo(shape.Rect.Left + shape.Rect.Width, shape.Rect.Top + halfW);
            path.LineTo(shape.Rect.Left + halfW, shape.Rect.Top + shape.Rect.Height);
            path.LineTo(shape.Rect.Left, shape.Rect.Top + halfW);
            path.MoveTo(shape.Rect.Left + halfW, shape.Rect.Top);
            path.Close();
            canvas.DrawPath(path, shape.PaintFill);
        }

        /// <summary>
        /// With `halfW` 19 and `delta` 4.75, each arm is 9.5 wide (x or y from 15.25 to 24.75). The
        /// outline walks all twelve corners of the plus sign clockwise from the top-left of the
        /// upper arm.
        /// </summary>
        private void DrawCross(Shape shape, SKCanvas canvas)
        {
            var halfW = shape.Rect.Width / 2;
            var delta = halfW / 4f;
            using var path = new SKPath();
            path.MoveTo(shape.Rect.Left + halfW - delta, shape.Rect.Top);
            path.LineTo(shape.Rect.Left + halfW + delta, shape.Rect.Top);
            path.LineTo(shape.Rect.Left + halfW + delta, shape.Rect.Top + halfW - delta);
            path.LineTo(shape.Rect.Left + shape.Rect.Width, shape.Rect.Top + halfW - delta);
            path.LineTo(shape.Rect.Left + shape.Rect.Width, shape.Rect.Top + halfW + delta);
            path.LineTo(shape.Rect.Left + halfW + delta, shape.Rect.Top + halfW + delta);
            path.LineTo(shape.Rect.Left + halfW + delta, shape.Rect.Top + shape.Rect.Height);
            path.LineTo(shape.Rect.Left + halfW - delta, shape.Rect.Top + shape.Rect.Height);
            path.LineTo(shape.Rect.Left + halfW - delta, shape.Rect.Top + halfW + delta);
            path.LineTo(shape.Rect.Left, shape.Rect.Top + halfW + delta);
            path.LineTo(shape.Rect.Left, shape.Rect.Top + halfW - delta);
            path.LineTo(shape.Rect.Left + halfW - delta, shape.Rect.Top + halfW - delta);
            path.LineTo(shape.Rect.Left + halfW - delta, shape.Rect.Top);
            path.MoveTo(shape.Rect.Left + halfW - delta, shape.Rect.Top);
            path.Close();
            canvas.DrawPath(path, shape.PaintFill);
        }

        /// <summary>
        /// Apex at top centre (20,1) and base along the bottom edge from (39,39) to (1,39).
        /// </summary>
        private void DrawTriangle(Shape shape, SKCanvas canvas)
        {
            var halfW = shape.Rect.Width / 2;
            using var path = new SKPath();
            path.MoveTo(shape.Rect.Left + halfW, shape.Rect.Top);
            path.LineTo(shape.Rect.Left + shape.Rect.Width, shape.Rect.Top + shape.Rect.Height);
            path.LineTo(shape.Rect.Left, shape.Rect.Top + shape.Rect.Height);
            path.LineTo(shape.Rect.Left + halfW, shape.Rect.Top);
            path.Close();
            canvas.DrawPath(path, shape.PaintFill);
        }

        /// <summary>
        /// `delta` is 19/3 ≈ 6.33, so the top edge runs at y≈7.33 from x≈7.33 to 39 and the bottom
        /// edge at y≈32.67 from x 1 to ≈32.67, slanting the sides to the right.
        /// </summary>
        private void DrawParallelogram(Shape shape, SKCanvas canvas)
        {
            var halfW = shape.Rect.Width / 2;
            var delta = halfW / 3f;
            using var path = new SKPath();
            path.MoveTo(shape.Rect.Left + delta, shape.Rect.Top + delta);
            path.LineTo(shape.Rect.Left + shape.Rect.Width, shape.Rect.Top + delta);
            path.LineTo(shape.Rect.Left + shape.Rect.Width - delta, shape.Rect.Top + shape.Rect.Height - delta);
            path.LineTo(shape.Rect.Left, shape.Rect.Top + shape.Rect.Height - delta);
            path.LineTo(shape.Rect.Left + delta, shape.Rect.Top + delta);
            path.Close();
            canvas.DrawPath(path, shape.PaintFill);
        }

        /// <summary>
        /// `delta` is 19/4 = 4.75 (float division, since `Width` is a float). The shoulders sit at
        /// y 15.25 on both sides, and the base corners are pulled in to x 5.75 and 34.25.
        /// </summary>
        private void DrawPentagon(Shape shape, SKCanvas canvas)
        {
            var halfW = shape.Rect.Width / 2;
            var delta = halfW / 4;
            using var path = new SKPath();
            path.MoveTo(shape.Rect.Left + halfW, shape.Rect.Top);
            path.LineTo(shape.Rect.Left + shape.Rect.Width, shape.Rect.Top + halfW - delta);
            path.LineTo(shape.Rect.Left + shape.Rect.Width - delta, shape.Rect.Top + shape.Rect.Height);
            path.LineTo(shape.Rect.Left + delta, shape.Rect.Top + shape.Rect.Height);
            path.LineTo(shape.Rect.Left, shape.Rect.Top + halfW - delta);
            path.Close();
            canvas.DrawPath(path, shape.PaintFill);
        }

        /// <summary>
        /// A right-pointing arrow: the head spans y 5.75 to 34.25 with its tip at (39,20), and the
        /// shaft runs from x 1 to the head base at x 24.75 between y 15.25 and 24.75.
        /// </summary>
        private void DrawArrow(Shape shape, SKCanvas canvas)
        {
            var halfW = shape.Rect.Width / 2;
            var delta = halfW / 4;
            using var path = new SKPath();
            path.MoveTo(shape.Rect.Left + halfW + delta, shape.Rect.Top + delta);
            path.LineTo(shape.Rect.Left + shape.Rect.Width, shape.Rect.Top + halfW);
            path.LineTo(shape.Rect.Left + halfW + delta, shape.Rect.Top + shape.Rect.Height - delta);
            path.LineTo(shape.Rect.Left + halfW + delta, shape.Rect.Top + halfW + delta);
            path.LineTo(shape.Rect.Left, shape.Rect.Top + halfW + delta);
            path.LineTo(shape.Rect.Left, shape.Rect.Top + halfW - delta);
            path.LineTo(shape.Rect.Left + halfW + delta, shape.Rect.Top + halfW - delta);
            path.LineTo(shape.Rect.Left + halfW + delta, shape.Rect.Top + delta);
            path.Close();
            canvas.DrawPath(path, shape.PaintFill);
        }

        /// <summary>
        /// The arc starts at 0 degrees (the right edge) and sweeps 180 degrees clockwise on the
        /// y-down canvas, giving the lower half. `Close()` joins the ends along the horizontal
        /// diameter at y 20.
        /// </summary>
        private void DrawSemicircle(Shape shape, SKCanvas canvas)
        {
            using var path = new SKPath();
            path.ArcTo(shape.Rect, 0, 180, true);
            path.Close();
            canvas.DrawPath(path, shape.PaintFill);
        }

        /// <summary>
        /// `delta` ≈ 6.33 trims top and bottom, leaving a full-width rectangle from y≈7.33 to
        /// y≈32.67 (about 38x25).
        /// </summary>
        private void DrawRectangle(Shape shape, SKCanvas canvas)
        {
            var halfW = shape.Rect.Width / 2;
            var delta = halfW / 3;
            using var path = new SKPath();
            path.MoveTo(shape.Rect.Left, shape.Rect.Top + delta);
            path.LineTo(shape.Rect.Left + shape.Rect.Width, shape.Rect.Top + delta);
            path.LineTo(shape.Rect.Left + shape.Rect.Width, shape.Rect.Top + shape.Rect.Height - delta);
            path.LineTo(shape.Rect.Left, shape.Rect.Top + shape.Rect.Height - delta);
            path.LineTo(shape.Rect.Left, shape.Rect.Top + delta);
            path.Close();
            canvas.DrawPath(path, shape.PaintFill);
        }

        /// <summary>
        /// Shuffles in place by swapping each of the first `min(Count, maxValue)` positions with a
        /// random position anywhere in the list (`Next`'s upper bound is exclusive). The list keeps
        /// its length, and an empty list is left untouched. A new `Random` is created on each call.
        /// </summary>
        private void MixItems<T>(IList<T> items, int maxValue = 100)
        {
            var count = System.Math.Min(items.Count, maxValue);
            var rnd = new System.Random();
            for (int i = 0; i < count; i++)
            {
                var j = rnd.Next(0, items.Count);
                var temp = items[i];
                items[i] = items[j];
                items[j] = temp;
            }
        }
    }

    /// <summary>
    /// Groups what a draw helper needs; the paint is borrowed from `CreateImage`, which disposes it
    /// after drawing.
    /// </summary>
    public class Shape
    {
        public string ShapeName { get; set; }
        public SKRect Rect { get; set; }
        public SKPaint PaintFill { get; set; }
    }

}
