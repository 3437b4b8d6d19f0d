// Stand-in for the Android launcher (the host's part of a start, no more): it launches the app's
// [Activity(MainLauncher = true)] activity as Android would, prints the page that opens (its type
// and visible texts) and ends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.StandIn;
using Xamarin.Forms;

namespace AndroidLauncher
{
    public static class Program
    {
        public static int Main()
        {
            var activityType = AndroidHost.FindLauncherActivity(Assembly.Load("GallaNix.Droid"));
            if (activityType == null)
            {
                Console.Error.WriteLine("No MainLauncher activity.");
                return 1;
            }

            AndroidHost.Launch(activityType);
            // The main thread runs what the opening page queued (its data loads) for a second.
            MainLooper.RunUntil(() => false, TimeSpan.FromSeconds(1));
            var page = CurrentPage(Application.Current?.MainPage);
            if (page == null)
            {
                Console.Error.WriteLine("No page opened.");
                return 1;
            }

            Console.WriteLine($"Data folder: {AndroidHost.DataDir}");
            Console.WriteLine($"Page: {page.GetType().FullName}");
            foreach (var text in VisibleTexts(page))
            {
                Console.WriteLine($"  {text}");
            }

            return 0;
        }

        public static Page CurrentPage(Page page)
        {
            switch (page)
            {
                case Shell shell:
                    return shell.CurrentPage;
                case NavigationPage navigationPage:
                    return navigationPage.CurrentPage;
                default:
                    return page;
            }
        }

        /// <summary>
        /// The texts a user sees: the title, then every visible label, button and entry, in tree order.
        /// </summary>
        public static IEnumerable<string> VisibleTexts(Page page)
        {
            if (!string.IsNullOrEmpty(page.Title))
            {
                yield return page.Title;
            }

            foreach (var text in Texts(page))
            {
                yield return text;
            }
        }

        /// <summary>
        /// The rows a collection view shows, made from its item template as its renderer would: a
        /// carousel shows its current item, the others every item.
        /// </summary>
        private static IEnumerable<Element> ItemViews(Element element)
        {
            if (!(element is ItemsView itemsView) || itemsView.ItemsSource == null)
            {
                return Enumerable.Empty<Element>();
            }

            var items = itemsView.ItemsSource.Cast<object>();
            if (itemsView is CarouselView carousel)
            {
                items = items.Skip(carousel.Position).Take(1);
            }

            return items.Select(item =>
            {
                var template = itemsView.ItemTemplate is DataTemplateSelector selector
                    ? selector.SelectTemplate(item, itemsView)
                    : itemsView.ItemTemplate;
                var view = (View)template.CreateContent();
                view.BindingContext = item;
                return view;
            });
        }

        private static IEnumerable<string> Texts(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }

            string text = null;
            switch (element)
            {
                case Label label:
                    text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(x => x.Text)) : label.Text;
                    break;
                case Button button:
                    text = button.Text;
                    break;
                case Entry entry:
                    text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                    break;
            }

            if (!string.IsNullOrWhiteSpace(text))
            {
                yield return text.Trim();
            }

            foreach (var child in ((IElementController)element).LogicalChildren.Concat(ItemViews(element)))
            {
                foreach (var childText in Texts(child))
                {
                    yield return childText;
                }
            }
        }
    }
}
