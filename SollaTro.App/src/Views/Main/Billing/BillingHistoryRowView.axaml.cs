/*
 * Code-behind for one billing history row, plus the MenuBillingListView factories for each row and
 * each sort toggle's template. The row factory ignores its item and scope and returns a new, empty
 * row.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using SollaTro.Core.Dto.Billing;

namespace SollaTro.App.Views.Main.Billing;

/// <summary>One billing history row (MenuBillingListView.axaml), with the columns of the list's header.</summary>
public partial class BillingHistoryRowView : UserControl
{
    public BillingHistoryRowView()
    {
        InitializeComponent();
    }
}

public partial class MenuBillingListView
{
    private static Control BuildBillingHistoryRow(BillingHistoryDto item, INameScope scope) => new BillingHistoryRowView();

    private static Control BuildSortToggleTemplate(ToggleButton toggle, INameScope scope) => ContentBorderTemplate.Build(toggle)!.Result;
}
