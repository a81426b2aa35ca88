using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.LoadingOverlay;
using SollaTro.Core.Common;
using SollaTro.Core.Enums.Rental;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;
using Newtonsoft.Json;
using System.Net.Http;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>A rental period option together with the localization key of its label.</summary>
public sealed record PeriodOption(Period Value, string LabelKey);
