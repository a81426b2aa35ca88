/*
 * Resolves theme resources for a machine's status visuals. The first bound value is a
 * MachineStatus, and the converter parameter names the visual that is wanted. Off, Saved and
 * OffForClone count as off and mostly pick muted resources, while other statuses go through
 * StatusColorKey. A true third value marks a pending shutdown command, and any long and
 * MachineViewModel among the values decide whether the row is expanded. Resources are looked up
 * under the application's current theme variant.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Styling;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SollaTro.App.Converters.Machine
{
    public sealed class MachineStatusToBrushConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            if (values.Count == 0 || values[0] is not Core.Enums.Rental.MachineStatus status)
            {
                return null;
            }

            var off = IsOff(status);
            // Most branches return a brush, but ListDividerVisible returns a bool and
            // SavedRingThickness returns a Thickness, so each parameter must target a matching
            // property. ListDot and CardDotFill are transparent for Saved, while CardDot still
            // resolves the off colour. An unknown or null parameter falls through to the status
            // colour.
            return parameter as string switch
            {
                "Background" => ResolveResource(off ? "BackgroundMachineOffItemColorBrush" : "BackgroundMachineOnItemColorBrush"),
                "ListDivider" => off ? Brushes.Transparent : ResolveResource("BorderMachineOnItemColorBrush"),
                "ListDividerVisible" => !off && IsExpanded(values),
                "ListHeader" => off && IsExpanded(values) ? ResolveResource("BackgroundMachineListHeaderOffColorBrush") : Brushes.Transparent,
                "Badge" => ResolveResource(off ? "DisableNvidiaColorBrush" : "GreenBrush"),
                "ListDot" => status == Core.Enums.Rental.MachineStatus.Saved
                    ? Brushes.Transparent
                    : ResolveResource(off
                    ? "MachineOff"
                    : StatusColorKey(status, HaveCommandShutdown(values))),
                "CardDot" => ResolveResource(off
                    ? "MachineOff"
                    : StatusColorKey(status, HaveCommandShutdown(values))),
                "CardDotFill" => status == Core.Enums.Rental.MachineStatus.Saved
                    ? Brushes.Transparent
                    : ResolveResource(off
                    ? "MachineOff"
                    : StatusColorKey(status, HaveCommandShutdown(values))),
                "SavedRing" => status != Core.Enums.Rental.MachineStatus.Saved
                    ? Brushes.Transparent
                    : ResolveResource("MachineOff") ?? Brushes.Transparent,
                "SavedRingThickness" => status == Core.Enums.Rental.MachineStatus.Saved
                    ? new Avalonia.Thickness(1)
                    : new Avalonia.Thickness(0),
                "CardBadge" => ResolveResource(off ? "SecondColorBrush" : "GreenBrush"),
                "CardTitle" => ResolveResource(off ? "SecondColorBrush" : "TextColorBrush"),
                _ => ResolveResource(StatusColorKey(status, HaveCommandShutdown(values))),
            };
        }

        private static bool IsOff(Core.Enums.Rental.MachineStatus status)
        {
            return status is Core.Enums.Rental.MachineStatus.Off
                or Core.Enums.Rental.MachineStatus.Saved
                or Core.Enums.Rental.MachineStatus.OffForClone;
        }

        private static bool HaveCommandShutdown(IList<object?> values)
        {
            // Only a boxed bool true matches here, so a null, a false or another type counts as no
            // pending command.
            return values.Count > 2 && values[2] is true;
        }

        private static bool IsExpanded(IList<object?> values)
        {
            // All values are scanned rather than fixed slots, so the ID and the view model may sit
            // at any index, and the last long found wins. A boxed MachineStatus is not a long, so
            // the status at index 0 never counts as the ID.
            long? machineId = null;
            ViewModels.Main.Machine.MachineViewModel? vm = null;
            foreach (var value in values)
            {
                if (value is long id)
                {
                    machineId = id;
                }
                else if (value is ViewModels.Main.Machine.MachineViewModel m)
                {
                    vm = m;
                }
            }

            return machineId.HasValue && vm is not null && vm.IsMachineExpanded(machineId.Value);
        }

        private static string StatusColorKey(Core.Enums.Rental.MachineStatus status, bool haveCommandShutdown)
        {
            // ShuttingDown is always orange. With a command pending, every status except Running
            // and Starting also turns orange, so Error with a pending command gives OrangeBrush.
            if (status == Core.Enums.Rental.MachineStatus.ShuttingDown ||
                (haveCommandShutdown && status != Core.Enums.Rental.MachineStatus.Running && status != Core.Enums.Rental.MachineStatus.Starting))
            {
                return "OrangeBrush";
            }

            // Statuses not listed here fall back to MachineOff.
            return status switch
            {
                Core.Enums.Rental.MachineStatus.Off or Core.Enums.Rental.MachineStatus.Saved or Core.Enums.Rental.MachineStatus.OffForClone => "MachineOff",
                Core.Enums.Rental.MachineStatus.Running => "MachineRunning",
                Core.Enums.Rental.MachineStatus.Starting or Core.Enums.Rental.MachineStatus.Processing or Core.Enums.Rental.MachineStatus.Creating => "MachineProcessing",
                Core.Enums.Rental.MachineStatus.Resetting or Core.Enums.Rental.MachineStatus.Restarting => "MachineResetting",
                Core.Enums.Rental.MachineStatus.Error or Core.Enums.Rental.MachineStatus.NoSupport => "MachineError",
                _ => "MachineOff",
            };
        }

        /// <summary>
        /// Public so that MachineStatusToBlinkConverter uses the same set. It holds exactly the
        /// statuses with a non-off colour key except Error and NoSupport.
        /// </summary>
        public static bool IsBlinking(Core.Enums.Rental.MachineStatus status)
        {
            return status is
                Core.Enums.Rental.MachineStatus.Running or
                Core.Enums.Rental.MachineStatus.Starting or
                Core.Enums.Rental.MachineStatus.Resetting or
                Core.Enums.Rental.MachineStatus.Restarting or
                Core.Enums.Rental.MachineStatus.Processing or
                Core.Enums.Rental.MachineStatus.Creating or
                Core.Enums.Rental.MachineStatus.ShuttingDown;
        }

        private static object? ResolveResource(string key)
        {
            var application = Avalonia.Application.Current;
            // Yields null when there is no application or the current theme variant has no
            // resource under the key.
            if (application is null || !application.TryGetResource(key, application.ActualThemeVariant, out var value))
            {
                return null;
            }

            return value;
        }
    }
}
