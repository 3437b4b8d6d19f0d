using System.Collections.Generic;
using System.Linq;
using GallaNix.Common.ViewGenerators;
using GallaNix.Infrastructure.Extensions;
using GallaNix.Views;

namespace GallaNix.Extensions
{
    public static class ViewGeneratorExtensions
    {
        /// <summary>
        /// Wraps the generator's menu in a columns frame and returns that frame as the list
        /// generator.
        /// </summary>
        public static ListGenerator ColumnsFrameMenu(this ListGenerator generator)
        {
            return ColumnsFrame(generator.Menu());
        }

        public static ColumnsFrameGenerator ColumnsFrame(this ListGenerator generator)
        {
            var result = new ColumnsFrameGenerator(generator);
            return result;
        }

        /// <summary>
        /// Each condition sets IsBoldCellMember on every column whose Name equals CellMember; a
        /// name with no matching column changes nothing.
        /// </summary>
        public static ListGenerator IsBoldByStartsWith(
            this ListGenerator generator, params (string CellMember, string IsBoldCellMember)[] conditions)
        {
            // Requires a ColumnsFrameGenerator child, as set up by ColumnsFrame or
            // ColumnsFrameMenu.
            foreach (var condition in conditions)
                generator.Get<ColumnsFrameGenerator>().Columns.Where(z => z.Name == condition.CellMember)
                    .ForEach(z => z.IsBoldCellMember = condition.IsBoldCellMember);
            return generator;
        }

        public static ListGenerator ActionsMenu(
            this ListGenerator generator, IDictionary<string, string> extraMenu)
        {
            var columnsGenerator = generator.Get<ColumnsFrameGenerator>();

            // Replaces any earlier context menu instead of merging with it.
            columnsGenerator.ItemContextMenu = extraMenu;

            return generator;
        }

        public static SummaryGenerator Summary(
            this ListGenerator generator, string viewTitle, params SummaryItem?[] summaryItems)
        {
            return new SummaryGenerator(generator, viewTitle, summaryItems);
        }

        /// <summary>
        /// Swaps the existing columns frame for its menu version in the same Children list, so only
        /// one ColumnsFrameGenerator remains for Get to find.
        /// </summary>
        public static ListGenerator ColumnsFrameMenu(
            this SummaryGenerator generator)
        {
            var listGenerator = generator.ListGenerator;
            var old = listGenerator.Get<ColumnsFrameGenerator>();
            ColumnsFrameGenerator result = old.Menu();

            listGenerator.Children.Remove(old);
            listGenerator.Children.Add(result);

            // The scroll-to-bottom entry is keyed by the new frame's name, so it must be added
            // after the swap.
            result.Menu(menu => menu.AddDynamicScrollToBottom(result.Name));

            return listGenerator;
        }

        /// <summary>
        /// Forwards to the wrapped list generator, so the summary itself is not changed.
        /// </summary>
        public static ListGenerator IsBoldByStartsWith(
            this SummaryGenerator generator, params (string CellMember, string IsBoldCellMember)[] conditions)
        {
            var result = generator.ListGenerator;
            return result.IsBoldByStartsWith(conditions);
        }

        public static ListGenerator ActionsMenu(
            this SummaryGenerator generator, IDictionary<string, string> extraMenu)
        {
            var result = generator.ListGenerator;
            return result.ActionsMenu(extraMenu);
        }
    }
}
