/*
 * Checks that picking an entry in the connection list view model makes it the active connection in
 * CoreService.aConfig, and that a newly built view model then starts on that same entry.
 */
using System.Linq;
using AdminMonitor.LoginPages;
using DesktopCore;
using DesktopCore.Config;
using Xunit;

namespace AdminMonitor.Tests
{
    public class ConnectionListLoginTests : ProgramTest
    {
        [Fact]
        public void PickingAConnectionMakesItTheActiveOne()
        {
            CoreService.aConfig.Add(new ServerConnection("Тест", "test.db"));
            CoreService.aConfig.Add(new ServerConnection("Прод", "prod.db"));
            var viewModel = new ConnectionListLoginViewModel();
            ServerConnection prod = viewModel.ConnectionListItems.Last();
            viewModel.CurrentConnection = prod;
            Assert.Same(prod, CoreService.aConfig.GetActive());
            // The second view model shows that the choice outlives the view model it was made on:
            // its starting CurrentConnection must be the very object the config reports as active.
            Assert.Same(prod, new ConnectionListLoginViewModel().CurrentConnection);
        }
    }
}
