/*
 * Supplies binding accessors that read view-model properties, DTO properties and localized strings
 * through plain delegates instead of reflection, and for some members also write them. Each member
 * is handled by a pair of methods: a static getter casts the untyped target to one concrete type
 * and reads one member, sometimes with a matching setter. A public factory then wraps those
 * delegates in an Avalonia ClrPropertyInfo along with the member name and its declared type. Each
 * factory builds its descriptor on the first call and keeps it in a static field, so later calls
 * return that same object. Localized text is read through the ILocalizationService indexer with a
 * fixed key, and passing null as the setter leaves a descriptor with no write path.
 */
#pragma warning disable CS1591, CS0169, CS0414, CS0649
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.Transformation;
using Avalonia.Media.TextFormatting;
using Avalonia.Platform;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    internal partial class XamlIlHelpers
    {
        /// <summary>
        /// Reads the breadcrumb refresh tooltip from the localization service's string indexer with
        /// a fixed key. The target must be an ILocalizationService: any other object makes the cast
        /// throw InvalidCastException, and a null target passes the cast but throws
        /// NullReferenceException at the indexer call.
        /// </summary>
        static object GetBreadcrumbRefreshTooltip(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Breadcrumb.RefreshTooltip"];
        }
        /// <summary>
        /// Returns the descriptor for the tooltip binding. Its name is "Item" because that is the
        /// CLR name C# gives an indexer, which is the member the getter reads; the declared type is
        /// string.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo BreadcrumbRefreshTooltipProperty()
        {
            // This null check turns the static field into a lazily built shared instance, so every
            // call after the first returns the same descriptor. No lock is taken, so two threads
            // on a first call could each build one; both are made from identical arguments and the
            // later assignment is the one kept.
            if (breadcrumbRefreshTooltipProperty!=null) return breadcrumbRefreshTooltipProperty;
            // The assignment expression both stores the new descriptor and returns it, so the
            // first caller and all later callers see one object. The null setter argument gives
            // this descriptor no write path, so a binding can only read the localized text.
            return breadcrumbRefreshTooltipProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetBreadcrumbRefreshTooltip,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Hands the breadcrumb view model's refresh command to the binding as an object. The
        /// target must be a BreadcrumbViewModel, or the cast throws.
        /// </summary>
        static object GetBreadcrumbRefreshCommand(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.BreadcrumbViewModel)a).RefreshCommand;
        }
        /// <summary>
        /// Declares the command as IAsyncRelayCommand, so a bound control gets the asynchronous
        /// command interface. There is no setter, so the view can read the command instance but
        /// cannot replace it.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo BreadcrumbRefreshCommandProperty()
        {
            if (breadcrumbRefreshCommandProperty!=null) return breadcrumbRefreshCommandProperty;
            return breadcrumbRefreshCommandProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "RefreshCommand",
                GetBreadcrumbRefreshCommand,
                null,
                typeof(CommunityToolkit.Mvvm.Input.IAsyncRelayCommand));
        }
        
        /// <summary>
        /// Looks up the search placeholder text under its own key. It follows the same cast and
        /// null rules as the tooltip getter above.
        /// </summary>
        static object GetBreadcrumbSearchPlaceholder(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Breadcrumb.SearchPlaceholder"];
        }
        /// <summary>
        /// Another indexer-backed, read-only descriptor named "Item". It differs from the tooltip
        /// descriptor only in the getter it wraps.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo BreadcrumbSearchPlaceholderProperty()
        {
            if (breadcrumbSearchPlaceholderProperty!=null) return breadcrumbSearchPlaceholderProperty;
            return breadcrumbSearchPlaceholderProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetBreadcrumbSearchPlaceholder,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the current search keyword from the breadcrumb view model. Together with the
        /// setter below, it lets a text input both show and update the keyword.
        /// </summary>
        static object GetBreadcrumbSearchKeyword(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.BreadcrumbViewModel)a).SearchKeyword;
        }
        /// <summary>
        /// Writes the keyword back with a (string) cast. A null value passes through unchanged as
        /// null, while any non-string value throws InvalidCastException, so the binding must
        /// convert to text before it writes.
        /// </summary>
        static void SetBreadcrumbSearchKeyword(object a, object b)  {
            ((SollaTro.App.ViewModels.Main.TransferData.BreadcrumbViewModel)a).SearchKeyword = (string)b;
        }
        /// <summary>
        /// This is the only breadcrumb descriptor that receives a setter, so edits in the bound
        /// input flow back into SearchKeyword. The tooltip, placeholder, command and visibility
        /// descriptors stay read-only.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo BreadcrumbSearchKeywordProperty()
        {
            if (breadcrumbSearchKeywordProperty!=null) return breadcrumbSearchKeywordProperty;
            return breadcrumbSearchKeywordProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "SearchKeyword",
                GetBreadcrumbSearchKeyword,
                SetBreadcrumbSearchKeyword,
                typeof(string));
        }
        
        /// <summary>
        /// Boxes the view model's bool ShowSearchBox into object. The binding unboxes it according
        /// to the typeof(bool) the factory below declares.
        /// </summary>
        static object GetBreadcrumbShowSearchBox(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.BreadcrumbViewModel)a).ShowSearchBox;
        }
        /// <summary>
        /// A read-only bool descriptor: the view can react to ShowSearchBox but cannot change it
        /// through this binding.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo BreadcrumbShowSearchBoxProperty()
        {
            if (breadcrumbShowSearchBoxProperty!=null) return breadcrumbShowSearchBoxProperty;
            return breadcrumbShowSearchBoxProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "ShowSearchBox",
                GetBreadcrumbShowSearchBox,
                null,
                typeof(bool));
        }
        
        /// <summary>
        /// Reads the drive-information dialog title from the localization service with its fixed
        /// key.
        /// </summary>
        static object GetDriveInfoTitle(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.DriveInfo.Title"];
        }
        public static Avalonia.Data.Core.IPropertyInfo DriveInfoTitleProperty()
        {
            if (driveInfoTitleProperty!=null) return driveInfoTitleProperty;
            return driveInfoTitleProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetDriveInfoTitle,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads CloseDialogCommand from DriveInformationDialogViewModel. Passing any other
        /// view-model type makes the cast throw.
        /// </summary>
        static object GetDriveInfoCloseDialogCommand(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.DriveInformationDialogViewModel)a).CloseDialogCommand;
        }
        /// <summary>
        /// Declares the close command as IRelayCommand, the synchronous command interface. This
        /// differs from the IAsyncRelayCommand used for the breadcrumb refresh and the copy
        /// commands.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo DriveInfoCloseDialogCommandProperty()
        {
            if (driveInfoCloseDialogCommandProperty!=null) return driveInfoCloseDialogCommandProperty;
            return driveInfoCloseDialogCommandProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "CloseDialogCommand",
                GetDriveInfoCloseDialogCommand,
                null,
                typeof(CommunityToolkit.Mvvm.Input.IRelayCommand));
        }
        
        /// <summary>
        /// Fetches the label text for the input section of the drive-information dialog. The key
        /// shares the TransferData.DriveInfo prefix with the title and the other section strings.
        /// </summary>
        static object GetDriveInfoInputLabel(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.DriveInfo.InputLabel"];
        }
        public static Avalonia.Data.Core.IPropertyInfo DriveInfoInputLabelProperty()
        {
            if (driveInfoInputLabelProperty!=null) return driveInfoInputLabelProperty;
            return driveInfoInputLabelProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetDriveInfoInputLabel,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Returns the body text paired with the input label above. Every drive-info string getter
        /// uses the same indexer and cast.
        /// </summary>
        static object GetDriveInfoInputBody(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.DriveInfo.InputBody"];
        }
        public static Avalonia.Data.Core.IPropertyInfo DriveInfoInputBodyProperty()
        {
            if (driveInfoInputBodyProperty!=null) return driveInfoInputBodyProperty;
            return driveInfoInputBodyProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetDriveInfoInputBody,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Returns the output section label. Like the other drive-info labels, it is looked up from
        /// the service rather than read from the dialog view model.
        /// </summary>
        static object GetDriveInfoOutputLabel(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.DriveInfo.OutputLabel"];
        }
        public static Avalonia.Data.Core.IPropertyInfo DriveInfoOutputLabelProperty()
        {
            if (driveInfoOutputLabelProperty!=null) return driveInfoOutputLabelProperty;
            return driveInfoOutputLabelProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetDriveInfoOutputLabel,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Returns the output section body text under its own key.
        /// </summary>
        static object GetDriveInfoOutputBody(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.DriveInfo.OutputBody"];
        }
        public static Avalonia.Data.Core.IPropertyInfo DriveInfoOutputBodyProperty()
        {
            if (driveInfoOutputBodyProperty!=null) return driveInfoOutputBodyProperty;
            return driveInfoOutputBodyProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetDriveInfoOutputBody,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Returns the software section label. The key differs from the output label only in its
        /// last segment.
        /// </summary>
        static object GetDriveInfoSoftwareLabel(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.DriveInfo.SoftwareLabel"];
        }
        public static Avalonia.Data.Core.IPropertyInfo DriveInfoSoftwareLabelProperty()
        {
            if (driveInfoSoftwareLabelProperty!=null) return driveInfoSoftwareLabelProperty;
            return driveInfoSoftwareLabelProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetDriveInfoSoftwareLabel,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Returns the software section body text that goes with the label above.
        /// </summary>
        static object GetDriveInfoSoftwareBody(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.DriveInfo.SoftwareBody"];
        }
        public static Avalonia.Data.Core.IPropertyInfo DriveInfoSoftwareBodyProperty()
        {
            if (driveInfoSoftwareBodyProperty!=null) return driveInfoSoftwareBodyProperty;
            return driveInfoSoftwareBodyProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetDriveInfoSoftwareBody,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Returns the machines section label.
        /// </summary>
        static object GetDriveInfoMachinesLabel(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.DriveInfo.MachinesLabel"];
        }
        public static Avalonia.Data.Core.IPropertyInfo DriveInfoMachinesLabelProperty()
        {
            if (driveInfoMachinesLabelProperty!=null) return driveInfoMachinesLabelProperty;
            return driveInfoMachinesLabelProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetDriveInfoMachinesLabel,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Returns the machines section body text; each section's label and body get separate
        /// descriptors with separate cached fields.
        /// </summary>
        static object GetDriveInfoMachinesBody(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.DriveInfo.MachinesBody"];
        }
        public static Avalonia.Data.Core.IPropertyInfo DriveInfoMachinesBodyProperty()
        {
            if (driveInfoMachinesBodyProperty!=null) return driveInfoMachinesBodyProperty;
            return driveInfoMachinesBodyProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetDriveInfoMachinesBody,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Returns the drive-information note string, the last of the dialog's localized texts.
        /// </summary>
        static object GetDriveInfoNote(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.DriveInfo.Note"];
        }
        public static Avalonia.Data.Core.IPropertyInfo DriveInfoNoteProperty()
        {
            if (driveInfoNoteProperty!=null) return driveInfoNoteProperty;
            return driveInfoNoteProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetDriveInfoNote,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the network warning dialog title. Its key sits under
        /// TransferData.Dialogs.NetworkWarning, not under DriveInfo.
        /// </summary>
        static object GetNetworkWarningTitle(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Dialogs.NetworkWarning.Title"];
        }
        public static Avalonia.Data.Core.IPropertyInfo NetworkWarningTitleProperty()
        {
            if (networkWarningTitleProperty!=null) return networkWarningTitleProperty;
            return networkWarningTitleProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetNetworkWarningTitle,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the localized cannot-connect message shown by the network warning dialog.
        /// </summary>
        static object GetNetworkWarningCannotConnect(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Dialogs.NetworkWarning.CannotConnect"];
        }
        public static Avalonia.Data.Core.IPropertyInfo NetworkWarningCannotConnectProperty()
        {
            if (networkWarningCannotConnectProperty!=null) return networkWarningCannotConnectProperty;
            return networkWarningCannotConnectProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetNetworkWarningCannotConnect,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads FirewallInstructionText from the NetworkWarningDialogViewModel instance instead of
        /// a fixed localization key, so the value comes from that instance's property.
        /// </summary>
        static object GetNetworkWarningFirewallInstructionText(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.NetworkWarningDialogViewModel)a).FirewallInstructionText;
        }
        public static Avalonia.Data.Core.IPropertyInfo NetworkWarningFirewallInstructionTextProperty()
        {
            if (networkWarningFirewallInstructionTextProperty!=null) return networkWarningFirewallInstructionTextProperty;
            return networkWarningFirewallInstructionTextProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "FirewallInstructionText",
                GetNetworkWarningFirewallInstructionText,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads HostLabel from the network warning view model. It is read-only here, so the view
        /// can show the host text but not edit it.
        /// </summary>
        static object GetNetworkWarningHostLabel(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.NetworkWarningDialogViewModel)a).HostLabel;
        }
        public static Avalonia.Data.Core.IPropertyInfo NetworkWarningHostLabelProperty()
        {
            if (networkWarningHostLabelProperty!=null) return networkWarningHostLabelProperty;
            return networkWarningHostLabelProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "HostLabel",
                GetNetworkWarningHostLabel,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the shared copy-button caption. Its key lives under TransferData.Common, so
        /// several dialogs can bind the same text through this one cached descriptor.
        /// </summary>
        static object GetCommonCopyButton(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Common.CopyButton"];
        }
        public static Avalonia.Data.Core.IPropertyInfo CommonCopyButtonProperty()
        {
            if (commonCopyButtonProperty!=null) return commonCopyButtonProperty;
            return commonCopyButtonProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetCommonCopyButton,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the command that copies the host value. Its declared type is IAsyncRelayCommand.
        /// </summary>
        static object GetNetworkWarningCopyHostCommand(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.NetworkWarningDialogViewModel)a).CopyHostCommand;
        }
        public static Avalonia.Data.Core.IPropertyInfo NetworkWarningCopyHostCommandProperty()
        {
            if (networkWarningCopyHostCommandProperty!=null) return networkWarningCopyHostCommandProperty;
            return networkWarningCopyHostCommandProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "CopyHostCommand",
                GetNetworkWarningCopyHostCommand,
                null,
                typeof(CommunityToolkit.Mvvm.Input.IAsyncRelayCommand));
        }
        
        /// <summary>
        /// Reads PortLabel from the network warning view model, following the same read-only
        /// pattern as HostLabel.
        /// </summary>
        static object GetNetworkWarningPortLabel(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.NetworkWarningDialogViewModel)a).PortLabel;
        }
        public static Avalonia.Data.Core.IPropertyInfo NetworkWarningPortLabelProperty()
        {
            if (networkWarningPortLabelProperty!=null) return networkWarningPortLabelProperty;
            return networkWarningPortLabelProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "PortLabel",
                GetNetworkWarningPortLabel,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the asynchronous command paired with the port label, typed the same way as
        /// CopyHostCommand.
        /// </summary>
        static object GetNetworkWarningCopyPortCommand(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.NetworkWarningDialogViewModel)a).CopyPortCommand;
        }
        public static Avalonia.Data.Core.IPropertyInfo NetworkWarningCopyPortCommandProperty()
        {
            if (networkWarningCopyPortCommandProperty!=null) return networkWarningCopyPortCommandProperty;
            return networkWarningCopyPortCommandProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "CopyPortCommand",
                GetNetworkWarningCopyPortCommand,
                null,
                typeof(CommunityToolkit.Mvvm.Input.IAsyncRelayCommand));
        }
        
        /// <summary>
        /// Reads the warning dialog's DismissCommand, declared below as the synchronous
        /// IRelayCommand.
        /// </summary>
        static object GetNetworkWarningDismissCommand(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.NetworkWarningDialogViewModel)a).DismissCommand;
        }
        public static Avalonia.Data.Core.IPropertyInfo NetworkWarningDismissCommandProperty()
        {
            if (networkWarningDismissCommandProperty!=null) return networkWarningDismissCommandProperty;
            return networkWarningDismissCommandProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "DismissCommand",
                GetNetworkWarningDismissCommand,
                null,
                typeof(CommunityToolkit.Mvvm.Input.IRelayCommand));
        }
        
        /// <summary>
        /// Reads the shared new-folder title, another key under TransferData.Common.
        /// </summary>
        static object GetCommonNewFolderTitle(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Common.NewFolderTitle"];
        }
        public static Avalonia.Data.Core.IPropertyInfo CommonNewFolderTitleProperty()
        {
            if (commonNewFolderTitleProperty!=null) return commonNewFolderTitleProperty;
            return commonNewFolderTitleProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetCommonNewFolderTitle,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads FolderName from NewFolderDialogViewModel; it is paired with the setter below for
        /// two-way editing.
        /// </summary>
        static object GetNewFolderFolderName(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.NewFolderDialogViewModel)a).FolderName;
        }
        /// <summary>
        /// Writes the typed folder name back with a (string) cast. Null is accepted as null, and a
        /// non-string value throws InvalidCastException.
        /// </summary>
        static void SetNewFolderFolderName(object a, object b)  {
            ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.NewFolderDialogViewModel)a).FolderName = (string)b;
        }
        /// <summary>
        /// Wraps both delegates so the name input updates FolderName. Without the setter, typed
        /// text would never reach the view model.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo NewFolderFolderNameProperty()
        {
            if (newFolderFolderNameProperty!=null) return newFolderFolderNameProperty;
            return newFolderFolderNameProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "FolderName",
                GetNewFolderFolderName,
                SetNewFolderFolderName,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the placeholder text for the new-folder name input.
        /// </summary>
        static object GetCommonNewFolderPlaceholder(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Common.NewFolderPlaceholder"];
        }
        public static Avalonia.Data.Core.IPropertyInfo CommonNewFolderPlaceholderProperty()
        {
            if (commonNewFolderPlaceholderProperty!=null) return commonNewFolderPlaceholderProperty;
            return commonNewFolderPlaceholderProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetCommonNewFolderPlaceholder,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the new-folder dialog's ErrorMessage so the view can show it.
        /// </summary>
        static object GetNewFolderErrorMessage(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.NewFolderDialogViewModel)a).ErrorMessage;
        }
        /// <summary>
        /// Also allows ErrorMessage to be written through the binding, with the same string cast
        /// rules as the name setter.
        /// </summary>
        static void SetNewFolderErrorMessage(object a, object b)  {
            ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.NewFolderDialogViewModel)a).ErrorMessage = (string)b;
        }
        /// <summary>
        /// Builds a descriptor with a setter for ErrorMessage, so unlike the other labels in this
        /// file it is not read-only.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo NewFolderErrorMessageProperty()
        {
            if (newFolderErrorMessageProperty!=null) return newFolderErrorMessageProperty;
            return newFolderErrorMessageProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "ErrorMessage",
                GetNewFolderErrorMessage,
                SetNewFolderErrorMessage,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the new-folder dialog's CancelCommand, declared as the synchronous IRelayCommand.
        /// </summary>
        static object GetNewFolderCancelCommand(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.NewFolderDialogViewModel)a).CancelCommand;
        }
        public static Avalonia.Data.Core.IPropertyInfo NewFolderCancelCommandProperty()
        {
            if (newFolderCancelCommandProperty!=null) return newFolderCancelCommandProperty;
            return newFolderCancelCommandProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "CancelCommand",
                GetNewFolderCancelCommand,
                null,
                typeof(CommunityToolkit.Mvvm.Input.IRelayCommand));
        }
        
        /// <summary>
        /// Reads the shared create-button caption from the TransferData.Common keys.
        /// </summary>
        static object GetCommonCreateButton(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Common.CreateButton"];
        }
        public static Avalonia.Data.Core.IPropertyInfo CommonCreateButtonProperty()
        {
            if (commonCreateButtonProperty!=null) return commonCreateButtonProperty;
            return commonCreateButtonProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetCommonCreateButton,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads CreateCommand, which the factory declares as IAsyncRelayCommand, unlike the
        /// synchronous cancel command.
        /// </summary>
        static object GetNewFolderCreateCommand(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.NewFolderDialogViewModel)a).CreateCommand;
        }
        public static Avalonia.Data.Core.IPropertyInfo NewFolderCreateCommandProperty()
        {
            if (newFolderCreateCommandProperty!=null) return newFolderCreateCommandProperty;
            return newFolderCreateCommandProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "CreateCommand",
                GetNewFolderCreateCommand,
                null,
                typeof(CommunityToolkit.Mvvm.Input.IAsyncRelayCommand));
        }
        
        /// <summary>
        /// Reads the Item property of PropertiesDialogViewModel. Here "Item" is a real property
        /// holding a CloudItemDto, not an indexer like the localization descriptors that share the
        /// name.
        /// </summary>
        static object GetPropertiesItem(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.PropertiesDialogViewModel)a).Item;
        }
        /// <summary>
        /// The setter casts to CloudItemDto, so null or a CloudItemDto is stored and any other
        /// object throws InvalidCastException.
        /// </summary>
        static void SetPropertiesItem(object a, object b)  {
            ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.PropertiesDialogViewModel)a).Item = (SollaTro.Core.Dto.Content.TreeFolder.CloudItemDto)b;
        }
        /// <summary>
        /// Declares the type as CloudItemDto, which lets nested bindings such as Icon or Name
        /// resolve against the selected item.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertiesItemProperty()
        {
            if (propertiesItemProperty!=null) return propertiesItemProperty;
            return propertiesItemProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetPropertiesItem,
                SetPropertiesItem,
                typeof(SollaTro.Core.Dto.Content.TreeFolder.CloudItemDto));
        }
        
        /// <summary>
        /// Casts to BaseContentDto rather than a concrete item type, so any DTO deriving from it,
        /// CloudItemDto included if it does, can supply Icon.
        /// </summary>
        static object GetContentIcon(object a)  {
            return ((SollaTro.Core.Dto.Content.BaseContentDto)a).Icon;
        }
        static void SetContentIcon(object a, object b)  {
            ((SollaTro.Core.Dto.Content.BaseContentDto)a).Icon = (string)b;
        }
        /// <summary>
        /// Builds a settable string descriptor for Icon, shared by every binding to that member
        /// through the cached field.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo ContentIconProperty()
        {
            if (contentIconProperty!=null) return contentIconProperty;
            return contentIconProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Icon",
                GetContentIcon,
                SetContentIcon,
                typeof(string));
        }
        
        /// <summary>
        /// Reads Name from the same content base type as Icon, with the same cast behaviour.
        /// </summary>
        static object GetContentName(object a)  {
            return ((SollaTro.Core.Dto.Content.BaseContentDto)a).Name;
        }
        static void SetContentName(object a, object b)  {
            ((SollaTro.Core.Dto.Content.BaseContentDto)a).Name = (string)b;
        }
        /// <summary>
        /// A settable descriptor, so a binding can write a new Name into the DTO.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo ContentNameProperty()
        {
            if (contentNameProperty!=null) return contentNameProperty;
            return contentNameProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Name",
                GetContentName,
                SetContentName,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the properties dialog title, the first key under TransferData.Dialogs.Properties.
        /// </summary>
        static object GetPropertiesTitle(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Dialogs.Properties.Title"];
        }
        public static Avalonia.Data.Core.IPropertyInfo PropertiesTitleProperty()
        {
            if (propertiesTitleProperty!=null) return propertiesTitleProperty;
            return propertiesTitleProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetPropertiesTitle,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the localized caption for the type row of the properties dialog.
        /// </summary>
        static object GetPropertiesType(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Dialogs.Properties.Type"];
        }
        public static Avalonia.Data.Core.IPropertyInfo PropertiesTypeProperty()
        {
            if (propertiesTypeProperty!=null) return propertiesTypeProperty;
            return propertiesTypeProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetPropertiesType,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads FileTypeHumanReadable, the DTO's text form of the file type shown beside that
        /// caption.
        /// </summary>
        static object GetContentFileTypeHumanReadable(object a)  {
            return ((SollaTro.Core.Dto.Content.BaseContentDto)a).FileTypeHumanReadable;
        }
        static void SetContentFileTypeHumanReadable(object a, object b)  {
            ((SollaTro.Core.Dto.Content.BaseContentDto)a).FileTypeHumanReadable = (string)b;
        }
        public static Avalonia.Data.Core.IPropertyInfo ContentFileTypeHumanReadableProperty()
        {
            if (contentFileTypeHumanReadableProperty!=null) return contentFileTypeHumanReadableProperty;
            return contentFileTypeHumanReadableProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "FileTypeHumanReadable",
                GetContentFileTypeHumanReadable,
                SetContentFileTypeHumanReadable,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the localized caption for the size row.
        /// </summary>
        static object GetPropertiesSize(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Dialogs.Properties.Size"];
        }
        public static Avalonia.Data.Core.IPropertyInfo PropertiesSizeProperty()
        {
            if (propertiesSizeProperty!=null) return propertiesSizeProperty;
            return propertiesSizeProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetPropertiesSize,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Casts to BaseItemTreeviewDto, a different base from BaseContentDto, so the object bound
        /// here must derive from that type or the cast throws.
        /// </summary>
        static object GetTreeviewSizeHumanReadable(object a)  {
            return ((SollaTro.Core.Dto.Content.BaseItemTreeviewDto)a).SizeHumanReadable;
        }
        static void SetTreeviewSizeHumanReadable(object a, object b)  {
            ((SollaTro.Core.Dto.Content.BaseItemTreeviewDto)a).SizeHumanReadable = (string)b;
        }
        /// <summary>
        /// A settable string descriptor for SizeHumanReadable, which is already text, so no number
        /// formatting happens in these accessors.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo TreeviewSizeHumanReadableProperty()
        {
            if (treeviewSizeHumanReadableProperty!=null) return treeviewSizeHumanReadableProperty;
            return treeviewSizeHumanReadableProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "SizeHumanReadable",
                GetTreeviewSizeHumanReadable,
                SetTreeviewSizeHumanReadable,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the localized caption for the location row.
        /// </summary>
        static object GetPropertiesLocation(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Dialogs.Properties.Location"];
        }
        public static Avalonia.Data.Core.IPropertyInfo PropertiesLocationProperty()
        {
            if (propertiesLocationProperty!=null) return propertiesLocationProperty;
            return propertiesLocationProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetPropertiesLocation,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads LocationDisplay from the dialog view model rather than from the item DTO.
        /// </summary>
        static object GetPropertiesLocationDisplay(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.PropertiesDialogViewModel)a).LocationDisplay;
        }
        static void SetPropertiesLocationDisplay(object a, object b)  {
            ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.PropertiesDialogViewModel)a).LocationDisplay = (string)b;
        }
        /// <summary>
        /// Exposes LocationDisplay with a setter, so the binding may write it back as a string.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertiesLocationDisplayProperty()
        {
            if (propertiesLocationDisplayProperty!=null) return propertiesLocationDisplayProperty;
            return propertiesLocationDisplayProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "LocationDisplay",
                GetPropertiesLocationDisplay,
                SetPropertiesLocationDisplay,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the localized caption for the full-path row.
        /// </summary>
        static object GetPropertiesFullPath(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Dialogs.Properties.FullPath"];
        }
        public static Avalonia.Data.Core.IPropertyInfo PropertiesFullPathProperty()
        {
            if (propertiesFullPathProperty!=null) return propertiesFullPathProperty;
            return propertiesFullPathProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetPropertiesFullPath,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads Path from the content DTO; it sits beside LocationDisplay as the second location
        /// value.
        /// </summary>
        static object GetContentPath(object a)  {
            return ((SollaTro.Core.Dto.Content.BaseContentDto)a).Path;
        }
        static void SetContentPath(object a, object b)  {
            ((SollaTro.Core.Dto.Content.BaseContentDto)a).Path = (string)b;
        }
        /// <summary>
        /// Settable string descriptor for Path, built on first use and then reused like all the
        /// others.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo ContentPathProperty()
        {
            if (contentPathProperty!=null) return contentPathProperty;
            return contentPathProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Path",
                GetContentPath,
                SetContentPath,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the localized caption for the modified-date row.
        /// </summary>
        static object GetPropertiesModified(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Dialogs.Properties.Modified"];
        }
        public static Avalonia.Data.Core.IPropertyInfo PropertiesModifiedProperty()
        {
            if (propertiesModifiedProperty!=null) return propertiesModifiedProperty;
            return propertiesModifiedProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetPropertiesModified,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Returns the nullable DateModified boxed as object: a missing date becomes a null
        /// reference and a present one a boxed DateTime.
        /// </summary>
        static object GetContentDateModified(object a)  {
            return ((SollaTro.Core.Dto.Content.BaseContentDto)a).DateModified;
        }
        /// <summary>
        /// The cast to DateTime? accepts null, giving no value, and a boxed DateTime. Any other
        /// boxed type, including a string, throws InvalidCastException.
        /// </summary>
        static void SetContentDateModified(object a, object b)  {
            ((SollaTro.Core.Dto.Content.BaseContentDto)a).DateModified = (System.Nullable<System.DateTime>)b;
        }
        /// <summary>
        /// Declares the type as Nullable&lt;DateTime&gt; rather than string, so any text shown
        /// comes from the binding or view, not from this accessor.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo ContentDateModifiedProperty()
        {
            if (contentDateModifiedProperty!=null) return contentDateModifiedProperty;
            return contentDateModifiedProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "DateModified",
                GetContentDateModified,
                SetContentDateModified,
                typeof(System.Nullable<System.DateTime>));
        }
        
        /// <summary>
        /// Reads the localized caption for the created-date row.
        /// </summary>
        static object GetPropertiesCreated(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Dialogs.Properties.Created"];
        }
        public static Avalonia.Data.Core.IPropertyInfo PropertiesCreatedProperty()
        {
            if (propertiesCreatedProperty!=null) return propertiesCreatedProperty;
            return propertiesCreatedProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetPropertiesCreated,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Returns DateCreated with the same nullable boxing as DateModified.
        /// </summary>
        static object GetContentDateCreated(object a)  {
            return ((SollaTro.Core.Dto.Content.BaseContentDto)a).DateCreated;
        }
        /// <summary>
        /// Follows the same cast rules as the DateModified setter: null or a boxed DateTime is
        /// accepted.
        /// </summary>
        static void SetContentDateCreated(object a, object b)  {
            ((SollaTro.Core.Dto.Content.BaseContentDto)a).DateCreated = (System.Nullable<System.DateTime>)b;
        }
        public static Avalonia.Data.Core.IPropertyInfo ContentDateCreatedProperty()
        {
            if (contentDateCreatedProperty!=null) return contentDateCreatedProperty;
            return contentDateCreatedProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "DateCreated",
                GetContentDateCreated,
                SetContentDateCreated,
                typeof(System.Nullable<System.DateTime>));
        }
        
        /// <summary>
        /// Reads the caption for the properties dialog's close button.
        /// </summary>
        static object GetPropertiesClose(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Dialogs.Properties.Close"];
        }
        public static Avalonia.Data.Core.IPropertyInfo PropertiesCloseProperty()
        {
            if (propertiesCloseProperty!=null) return propertiesCloseProperty;
            return propertiesCloseProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetPropertiesClose,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the properties dialog's DismissCommand, declared below as the synchronous
        /// IRelayCommand.
        /// </summary>
        static object GetPropertiesDismissCommand(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.PropertiesDialogViewModel)a).DismissCommand;
        }
        public static Avalonia.Data.Core.IPropertyInfo PropertiesDismissCommandProperty()
        {
            if (propertiesDismissCommandProperty!=null) return propertiesDismissCommandProperty;
            return propertiesDismissCommandProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "DismissCommand",
                GetPropertiesDismissCommand,
                null,
                typeof(CommunityToolkit.Mvvm.Input.IRelayCommand));
        }
        
        /// <summary>
        /// Reads the shared rename-dialog title under TransferData.Common.
        /// </summary>
        static object GetCommonRenameTitle(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Common.RenameTitle"];
        }
        public static Avalonia.Data.Core.IPropertyInfo CommonRenameTitleProperty()
        {
            if (commonRenameTitleProperty!=null) return commonRenameTitleProperty;
            return commonRenameTitleProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetCommonRenameTitle,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads NewName from RenameItemDialogViewModel; it is paired with the setter below so the
        /// name input is two-way.
        /// </summary>
        static object GetRenameNewName(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.RenameItemDialogViewModel)a).NewName;
        }
        /// <summary>
        /// Stores the edited name with a (string) cast: null passes through and non-string values
        /// throw.
        /// </summary>
        static void SetRenameNewName(object a, object b)  {
            ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.RenameItemDialogViewModel)a).NewName = (string)b;
        }
        public static Avalonia.Data.Core.IPropertyInfo RenameNewNameProperty()
        {
            if (renameNewNameProperty!=null) return renameNewNameProperty;
            return renameNewNameProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "NewName",
                GetRenameNewName,
                SetRenameNewName,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the placeholder text for the rename input.
        /// </summary>
        static object GetCommonRenamePlaceholder(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Common.RenamePlaceholder"];
        }
        public static Avalonia.Data.Core.IPropertyInfo CommonRenamePlaceholderProperty()
        {
            if (commonRenamePlaceholderProperty!=null) return commonRenamePlaceholderProperty;
            return commonRenamePlaceholderProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetCommonRenamePlaceholder,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the rename dialog's ErrorMessage, which also has a setter, matching the new-folder
        /// dialog.
        /// </summary>
        static object GetRenameErrorMessage(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.RenameItemDialogViewModel)a).ErrorMessage;
        }
        static void SetRenameErrorMessage(object a, object b)  {
            ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.RenameItemDialogViewModel)a).ErrorMessage = (string)b;
        }
        public static Avalonia.Data.Core.IPropertyInfo RenameErrorMessageProperty()
        {
            if (renameErrorMessageProperty!=null) return renameErrorMessageProperty;
            return renameErrorMessageProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "ErrorMessage",
                GetRenameErrorMessage,
                SetRenameErrorMessage,
                typeof(string));
        }
        
        /// <summary>
        /// Reads the rename dialog's synchronous CancelCommand.
        /// </summary>
        static object GetRenameCancelCommand(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.RenameItemDialogViewModel)a).CancelCommand;
        }
        public static Avalonia.Data.Core.IPropertyInfo RenameCancelCommandProperty()
        {
            if (renameCancelCommandProperty!=null) return renameCancelCommandProperty;
            return renameCancelCommandProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "CancelCommand",
                GetRenameCancelCommand,
                null,
                typeof(CommunityToolkit.Mvvm.Input.IRelayCommand));
        }
        
        /// <summary>
        /// Reads the shared rename-button caption.
        /// </summary>
        static object GetCommonRenameButton(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.Common.RenameButton"];
        }
        public static Avalonia.Data.Core.IPropertyInfo CommonRenameButtonProperty()
        {
            if (commonRenameButtonProperty!=null) return commonRenameButtonProperty;
            return commonRenameButtonProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Item",
                GetCommonRenameButton,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads ConfirmCommand, declared as IAsyncRelayCommand, so confirming uses the
        /// asynchronous command interface.
        /// </summary>
        static object GetRenameConfirmCommand(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.RenameItemDialogViewModel)a).ConfirmCommand;
        }
        public static Avalonia.Data.Core.IPropertyInfo RenameConfirmCommandProperty()
        {
            if (renameConfirmCommandProperty!=null) return renameConfirmCommandProperty;
            return renameConfirmCommandProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "ConfirmCommand",
                GetRenameConfirmCommand,
                null,
                typeof(CommunityToolkit.Mvvm.Input.IAsyncRelayCommand));
        }
        
        /// <summary>
        /// Reads Title from SyncManagementDialogViewModel instead of a localization key, so the
        /// heading comes from the view model's own property.
        /// </summary>
        static object GetSyncManagementTitle(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.SyncManagementDialogViewModel)a).Title;
        }
        public static Avalonia.Data.Core.IPropertyInfo SyncManagementTitleProperty()
        {
            if (syncManagementTitleProperty!=null) return syncManagementTitleProperty;
            return syncManagementTitleProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "Title",
                GetSyncManagementTitle,
                null,
                typeof(string));
        }
        
        /// <summary>
        /// Reads RefreshJobsCommand, declared in the factory below as IAsyncRelayCommand.
        /// </summary>
        static object GetSyncManagementRefreshJobsCommand(object a)  {
            return ((SollaTro.App.ViewModels.Main.TransferData.Dialogs.SyncManagementDialogViewModel)a).RefreshJobsCommand;
        }
        public static Avalonia.Data.Core.IPropertyInfo SyncManagementRefreshJobsCommandProperty()
        {
            if (syncManagementRefreshJobsCommandProperty!=null) return syncManagementRefreshJobsCommandProperty;
            return syncManagementRefreshJobsCommandProperty = new Avalonia.Data.Core.ClrPropertyInfo(
                "RefreshJobsCommand",
                GetSyncManagementRefreshJobsCommand,
                null,
                typeof(CommunityToolkit.Mvvm.Input.IAsyncRelayCommand));
        }
        
        /// <summary>
        /// Looks up the localized refresh text under the TransferData.SyncStatus key, using the
        /// same indexer, cast and null behaviour as the other localization getters.
        /// </summary>
        static object GetSyncStatusRefresh(object a)  {
            return ((SollaTro.App.Services.Localization.ILocalizationService)a)["TransferData.SyncStatus.Refresh"];
        }
    }
}
