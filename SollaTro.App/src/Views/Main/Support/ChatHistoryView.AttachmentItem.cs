/*
 * Builds, in code, the row shown for one chat attachment, and exposes the avatar property of the
 * chat history view. Each row binds to an attachment object as its data context. Non-image files
 * get one link that downloads the file. Images get a "view" link that opens data_url and an icon
 * button that downloads. Commands are read from the enclosing ChatHistoryView's data context
 * through RootBinding, so a row only works inside that view's visual tree.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.Views.Main.Support;

public partial class ChatHistoryView : UserControl
{
    /// <summary>The signed-in user's picture on their own messages; the default avatar shows while it is null.</summary>
    public static readonly StyledProperty<IImage?> UserAvatarProperty = AvaloniaProperty.Register<ChatHistoryView, IImage?>(nameof(UserAvatar));

    public ChatHistoryView()
    {
        InitializeComponent();
    }

    public IImage? UserAvatar
    {
        get => GetValue(UserAvatarProperty);
        set => SetValue(UserAvatarProperty, value);
    }

    /// <summary>
    /// Walks up to the nearest ChatHistoryView ancestor and reads from its DataContext. For
    /// example, "OpenImageCommand" becomes "DataContext.OpenImageCommand" on the view rather than a
    /// lookup on the attachment, which has no such command.
    /// </summary>
    private static Binding RootBinding(string path)
    {
        return new Binding("DataContext." + path)
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(ChatHistoryView)
            }
        };
    }

    private static Control BuildAttachmentItem()
    {
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            Margin = new Thickness(0, 1, 0, 1)
        };

        var fileButton = new Button { Padding = new Thickness(0) };
        fileButton.Classes.Add("link");
        // The "!" negates is_image, so the file link and the image buttons are never visible
        // together.
        fileButton.Bind(Visual.IsVisibleProperty, new Binding("!is_image"));
        fileButton.Bind(Button.CommandProperty, RootBinding("DownloadAttachmentCommand"));
        // An empty binding passes the whole attachment object as the command parameter.
        fileButton.Bind(Button.CommandParameterProperty, new Binding());

        var fileContent = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6
        };

        var fileIcon = new Image { Width = 15, Height = 15 };
        // Binding to the resource observable updates the icon if the "IconDownload2" resource
        // changes.
        fileIcon.Bind(Image.SourceProperty, fileIcon.GetResourceObservable("IconDownload2"));
        fileContent.Children.Add(fileIcon);

        var fileName = new TextBlock
        {
            MaxWidth = 370,
            FontSize = 13,
            TextWrapping = TextWrapping.Wrap
        };
        fileName.Bind(TextBlock.TextProperty, new Binding("file_name"));
        fileContent.Children.Add(fileName);

        fileButton.Content = fileContent;
        panel.Children.Add(fileButton);

        var viewButton = new Button { Padding = new Thickness(0) };
        viewButton.Classes.Add("link");
        // The label is read from the localization singleton rather than from the attachment.
        viewButton.Bind(ContentControl.ContentProperty, new Binding("ViewImage") { Source = LocalizationService.Instance });
        viewButton.Bind(Visual.IsVisibleProperty, new Binding("is_image"));
        viewButton.Bind(Button.CommandProperty, RootBinding("OpenImageCommand"));
        viewButton.Bind(Button.CommandParameterProperty, new Binding("data_url"));
        panel.Children.Add(viewButton);

        var downloadButton = new Button
        {
            Width = 20,
            Height = 20,
            Opacity = 0.75
        };
        downloadButton.Classes.Add("headerIcon");
        downloadButton.Bind(Visual.IsVisibleProperty, new Binding("is_image"));
        // This is the same download command as the file link, so images download through this
        // icon.
        downloadButton.Bind(Button.CommandProperty, RootBinding("DownloadAttachmentCommand"));
        downloadButton.Bind(Button.CommandParameterProperty, new Binding());

        var downloadIcon = new Image { Width = 14, Height = 14 };
        downloadIcon.Bind(Image.SourceProperty, downloadIcon.GetResourceObservable("IconDownload2"));
        downloadButton.Content = downloadIcon;
        panel.Children.Add(downloadButton);

        return panel;
    }
}
