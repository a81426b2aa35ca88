/*
 * Enumerates the three-button dialog choices and the icon kinds a dialog can carry.
 */
namespace SollaTro.App.ViewModels.DialogsCommon;

public enum ThreeButtonDialogChoice { Primary, Secondary, Sub }

public enum DialogIcon { Confirm, Info, Success, Warning, Error }
