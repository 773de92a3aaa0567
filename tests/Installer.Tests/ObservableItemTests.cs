/*
 * Uses a minimal subclass to reach the protected OnPropertyChanged and checks that PropertyChanged
 * subscribers receive the given name; name stays null if the event is not raised, failing the
 * assertion.
 */
using Installer.Helpers;
using Xunit;

namespace Installer.Tests
{
    public class ObservableItemTests
    {
        private class Item : ObservableItem
        {
            public void Change(string property)
            {
                OnPropertyChanged(property);
            }
        }

        [Fact]
        public void PropertyChangedCarriesName()
        {
            var item = new Item();
            string name = null;
            item.PropertyChanged += (s, e) => name = e.PropertyName;

            item.Change("Progress");

            Assert.Equal("Progress", name);
        }
    }
}
