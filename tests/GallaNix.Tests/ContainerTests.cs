using System;
using Xamarin.Core.Infrastructure.Container;
using Xunit;

namespace GallaNix.Tests
{
    public class ContainerTests
    {
        private interface IShared { }

        private interface IPerResolve { }

        private interface INeverRegistered { }

        /// <summary>
        /// One class sits behind both interfaces, so only the reuse scope differs.
        /// </summary>
        private sealed class Service : IShared, IPerResolve { }

        /// <summary>
        /// Application scope runs the factory on the first Resolve and only once. Scope None builds
        /// a new instance on every Resolve.
        /// </summary>
        [Fact]
        public void ApplicationScopeGivesOneLazyInstanceAndNoneANewOneEachTime()
        {
            var created = 0;
            FastContainer.Register<IShared>(_ => { created++; return new Service(); }).ReusedWithin(ReuseScope.Application);
            FastContainer.Register<IPerResolve>(c => new Service()).ReusedWithin(ReuseScope.None);

            Assert.Equal(0, created);
            Assert.Same(FastContainer.Resolve<IShared>(), FastContainer.Resolve<IShared>());
            Assert.Equal(1, created);
            Assert.NotSame(FastContainer.Resolve<IPerResolve>(), FastContainer.Resolve<IPerResolve>());
        }

        [Fact]
        public void TryResolveGivesNullForWhatIsNotRegistered()
        {
            // TryResolve gives null where Resolve throws.
            Assert.Null(FastContainer.TryResolve<INeverRegistered>());
            Assert.Throws<InvalidOperationException>(() => FastContainer.Resolve<INeverRegistered>());
        }
    }
}
