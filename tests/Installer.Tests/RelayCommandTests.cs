/*
 * Checks that RelayCommand passes its parameter to the action and asks the predicate for
 * CanExecute, and that a command built without a predicate allows a null parameter.
 */
using Installer.Helpers;
using Xunit;

namespace Installer.Tests
{
    public class RelayCommandTests
    {
        [Fact]
        public void ExecuteRunsActionAndCanExecuteFollowsPredicate()
        {
            object executed = null;
            var command = new RelayCommand(o => executed = o, o => (int)o > 0);

            command.Execute(5);

            Assert.Equal(5, executed);
            Assert.True(command.CanExecute(1));
            Assert.False(command.CanExecute(0));
            Assert.True(new RelayCommand(() => { }).CanExecute(null));
        }
    }
}
