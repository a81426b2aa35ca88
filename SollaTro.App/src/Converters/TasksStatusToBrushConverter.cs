/*
 * Picks a text brush for an overall tasks status. Analyzing, running (with or without errors) and
 * completed share the green brush, stopped is orange and failed is red. Anything else, non-enum
 * input included, uses the secondary color brush.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;
using SollaTro.Core.Enums.Tasks;

namespace SollaTro.App.Converters;

public sealed class TasksStatusToBrushConverter : IValueConverter
{
    public static readonly TasksStatusToBrushConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var key = value is TasksStatusEnum status
            ? status switch
            {
                TasksStatusEnum.ANALYZING or TasksStatusEnum.RUNNING or TasksStatusEnum.RUNNING_WITH_ERROR or TasksStatusEnum.COMPLETED => "GreenBrush",
                TasksStatusEnum.STOPED    => "OrangeBrush",
                TasksStatusEnum.FAILED    => "RedBrush",
                _                         => "SecondColorBrush"
            }
            : "SecondColorBrush";

        // The resource must exist for the current theme variant and be an IBrush. Otherwise, or
        // with no running application, fixed gray is returned.
        if (Application.Current is { } app
            && app.TryGetResource(key, app.ActualThemeVariant, out var resource)
            && resource is IBrush brush)
        {
            return brush;
        }

        return Brushes.Gray;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
