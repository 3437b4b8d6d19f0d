using System.Collections.Generic;
using XamarinForms.Core.Helpers;
using Xunit;

namespace GallaNix.Tests
{
    public class EventAggregatorTests
    {
        [Fact]
        public void EverySubscriberOfAKeyGetsTheMessageWithOrWithoutPayloadUntilUnsubscribed()
        {
            // Current is reached statically, so the subscriptions made here are removed before the
            // test ends.
            var aggregator = EventAggregator.Current;
            var received = new List<string>();
            aggregator.Subscribe("test.tick", () => received.Add("first"));
            aggregator.Subscribe("test.tick", () => received.Add("second"));
            aggregator.Subscribe<int>("test.pin", x => received.Add($"pin {x}"));

            aggregator.SendMessage("test.tick");
            aggregator.SendMessage("test.pin", 1);
            // A key nobody subscribed to delivers nothing and does not throw.
            aggregator.SendMessage("test.other");
            Assert.Equal(new[] { "first", "second", "pin 1" }, received);

            aggregator.Unsubscribe("test.tick");
            aggregator.Unsubscribe<int>("test.pin");
            aggregator.SendMessage("test.tick");
            aggregator.SendMessage("test.pin", 2);
            // The count stays at 3 because neither key delivers after unsubscribing, with or
            // without a payload.
            Assert.Equal(3, received.Count);
        }
    }
}
