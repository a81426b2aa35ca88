using Avalonia;
using Avalonia.Controls;
using TalbeMex.UI.ViewModels.Main.Recharge;
using SollaTro.App.ViewModels.Main.Recharge;
using SollaTro.App.Views.Common;
using SollaTro.App.Views.Dialogs.Recharge;

namespace SollaTro.App.Views.Main.Recharge;

public partial class RechargeView : UserControl
{
}
