using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GallaNix.Extensions;
using GallaNix.Infrastructure.Controls.DataGrid;
using GallaNix.Infrastructure.Element;
using GallaNix.Infrastructure.Presentation;
using GallaNix.Infrastructure.Presentation.Diagrams;
using GallaNix.Infrastructure.ViewGenerators.Visual;
using GallaNix.Resources;
using Xamarin.Forms;
using XamarinForms.Core.Classes;

namespace GallaNix.Infrastructure.Controls
{
    /// <summary>
    /// Lays out legend items in a row starting from the left edge, each spaced by the grid's column
    /// spacing.
    /// </summary>
    public class DiagramLegendControl : ContentView
    {
        readonly Grid Grid = new Grid();

        AsyncTasks<List<LegendItemControl>> Executor;
        public IReadOnlyList<DiagramLegend> Legends
        {
            get => GetValue(LegendsProperty) as IReadOnlyList<DiagramLegend>;
            set => SetValue(LegendsProperty, value);
        }
        public static readonly BindableProperty LegendsProperty =
            BindableProperty.Create(
                nameof(Legends),
                typeof(IReadOnlyList<DiagramLegend>),
                typeof(DiagramLegendControl),
                propertyChanged: ViewDataChanged);

        public double ItemsMaxWidth
        {
            get => (double)GetValue(ItemsMaxWidthProperty);
            set => SetValue(ItemsMaxWidthProperty, value);
        }
        /// <summary>
        /// Values of zero or less mean the allocated width is used instead.
        /// </summary>
        public static readonly BindableProperty ItemsMaxWidthProperty =
            BindableProperty.Create(
                nameof(ItemsMaxWidth), typeof(double), typeof(DiagramLegendControl),
                defaultValue: -1d);

        public DiagramLegendControl()
        {
            Content = Grid;
        }

        private static void ViewDataChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var view = bindable as DiagramLegendControl;
            view.ViewDataChangedEx(oldvalue, newvalue);
        }

        private void ViewDataChangedEx(object oldvalue, object newvalue)
        {
            var legends = this.Legends;
            var executor = new AsyncTasks<List<LegendItemControl>>(Submit);
            this.Executor = executor;
            // A null Legends value is treated as empty, which clears the grid.
            this.Controls = (legends ?? Array.Empty<DiagramLegend>())
                .Select(z => new LegendItemControl() { Legend = z })
                .ToList();
            this.Executor = null;
            executor.Execute();
        }

        /// <summary>
        /// Returns whatever Controls holds when the executor runs.
        /// </summary>
        async Task<List<LegendItemControl>> Submit()
        {
            await Task.CompletedTask;
            return this.Controls;
        }



        private List<LegendItemControl> Controls
        {
            get => _Controls;
            set
            {
                this.Grid.Children.Clear();
                // For an empty list the old children are removed but _Controls keeps the previous
                // list, so layout still iterates it.
                if (value.IsEmpty()) return;

                value.ForEach(z => Grid.Children.Add(z));
                _Controls = value;
                ForceLayout();
            }
        }

        List<LegendItemControl> _Controls = new List<LegendItemControl>();

        /// <summary>
        /// Runs after the base layout so the manual placement wins.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            this.OnSizeAllocatedEx(width, height);
        }

        private void OnSizeAllocatedEx(double width, double height)
        {
            var items = this.Controls;
            if (items.IsEmpty()) return;

            var width0 = this.ItemsMaxWidth > 0 ? this.ItemsMaxWidth : width;
            // A positive HeightRequest overrides the allocated height.
            var height0 = HeightRequest > 0 ? HeightRequest : height;

            var frame = new Rectangle(0, 0, width0, height0);

            foreach (var child in items)
            {
                // Children are measured against the full allocated size, not against the width
                // left over.
                var request = child.Measure(width, height);

                // The frame keeps only its origin; the width and height come from each child's
                // request.
                frame.Width = request.Request.Width;
                frame.Height = request.Request.Height;

                // X grows by the spacing before each child and by the child's width after it.
                frame.X += this.Grid.ColumnSpacing;

                LayoutChildIntoBoundingRegion(child, frame);
                frame.X += frame.Width;
            }
        }
    }

}
