using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using SollaTro.App.Messages;
using SollaTro.Core.Models;
using SollaTro.Core.Extensions;
using Newtonsoft.Json;
using SollaTro.App.Services;
using static SollaTro.App.ViewModels.Main.Machine.MachinesViewModel;
using SollaTro.App.Services.Cao;
using SollaTro.App.Services.SsmRegistry;
using SollaTro.App.Services.SsmListener;
using SollaTro.App.Services.Socket;
using SollaTro.App.Services.Logger;
using Amazon;
using Amazon.SimpleSystemsManagement;
using SollaTro.Core.Contracts.Endpoints.Machines;
using Flurl.Http;
using SollaTro.App.Helpers;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Models;
using System.Diagnostics.CodeAnalysis;


namespace SollaTro.App.ViewModels.Main.Machine;
/// <summary>
/// A sort choice for the machine list. Record equality compares Value and LabelKey, so separately
/// created options with equal fields count as the same choice.
/// </summary>
public sealed record MachineOrderByOption(string Value, string LabelKey);
