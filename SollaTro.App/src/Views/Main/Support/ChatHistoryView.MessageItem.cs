/*
 * Builds in code the control tree for one chat message: a support avatar on the left and, on the
 * right, an inner grid with the message bubble and the user avatar. Every part binds to the
 * message's data context (IsUser, Content, Attachments, CreatedAt). IsUser decides which avatar
 * shows, whether the bubble gets the "mine" class, and the alignment. The user avatar stacks a
 * bundled default image under one bound to this view's UserAvatar property. LoadAsset decodes
 * bundled resources into bitmaps.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using SollaTro.App.Converters;
using SollaTro.Core.Entity.Settings;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.Views.Main.Support
{
    public partial class ChatHistoryView : UserControl
    {
        private Control BuildMessageItem()
        {
            var root = new Grid
            {
                Margin = new Thickness(0, 2, 0, 2),
                ColumnDefinitions = new ColumnDefinitions("Auto,*")
            };

            // Support avatar, shown for messages that are not the user's own
            var supportAvatar = new Border
            {
                Width = 40,
                Height = 40,
                Margin = new Thickness(5, 15, 5, 10),
                CornerRadius = new CornerRadius(20),
                ClipToBounds = true,
                VerticalAlignment = VerticalAlignment.Bottom,
                Child = new Image
                {
                    Stretch = Stretch.UniformToFill,
                    Source = LoadAsset("avares://SollaTro/Assets/icon.png")
                }
            };
            // Not inverts IsUser, so this avatar shows only for messages that are not the user's.
            // The user avatar below binds IsUser directly, so exactly one of the two is visible.
            supportAvatar.Bind(IsVisibleProperty, new Binding("IsUser") { Converter = BoolConverters.Not });
            root.Children.Add(supportAvatar);

            // The bubble sits in the star column. The user avatar sits in the Auto column, which
            // collapses when that avatar is hidden.
            var content = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto")
            };
            // The outer grid's first column is Auto, so when the support avatar is hidden it
            // collapses to zero width and this content takes the full row.
            Grid.SetColumn(content, 1);
            root.Children.Add(content);

            var bubble = new Border
            {
                MaxWidth = 450,
                Margin = new Thickness(5),
                Padding = new Thickness(0)
            };
            Grid.SetColumn(bubble, 0);
            bubble.Classes.Add("chatBubble");
            // The "mine" class is added or removed as IsUser changes, on top of the fixed
            // chatBubble class, so styles can target each sender separately.
            bubble.BindClass("mine", new Binding("IsUser"), null);
            // The time text below uses the same converter, so the bubble and its timestamp line up
            // on the same side.
            bubble.Bind(HorizontalAlignmentProperty, new Binding("IsUser") { Converter = BoolToHorizontalAlignmentConverter.Instance });
            content.Children.Add(bubble);

            var stack = new StackPanel
            {
                Margin = new Thickness(15, 10, 15, 10)
            };
            bubble.Child = stack;

            var messageText = new TextBlock
            {
                Margin = new Thickness(0, 0, 0, 5),
                FontSize = 13,
                TextWrapping = TextWrapping.Wrap
            };
            messageText.Bind(TextBlock.TextProperty, new Binding("Content"));
            stack.Children.Add(messageText);

            // Each attachment gets a freshly built control from BuildAttachmentItem; the template
            // applies to items of type Attachments.
            var attachments = new ItemsControl
            {
                Margin = new Thickness(0, 0, 0, 5),
                ItemTemplate = new FuncDataTemplate<Attachments>((_, _) => BuildAttachmentItem())
            };
            attachments.Bind(ItemsControl.ItemsSourceProperty, new Binding("Attachments"));
            stack.Children.Add(attachments);

            var timeText = new TextBlock
            {
                FontSize = 11,
                Opacity = 0.7
            };
            // Uses a resource observable rather than a one-time lookup, so the brush updates if
            // the SecondColorBrush resource value changes.
            timeText.Bind(TextBlock.ForegroundProperty, timeText.GetResourceObservable("SecondColorBrush"));
            timeText.Bind(HorizontalAlignmentProperty, new Binding("IsUser") { Converter = BoolToHorizontalAlignmentConverter.Instance });
            var timeBinding = new MultiBinding
            {
                Converter = DatetimeToReadFormatConverter.Instance
            };
            timeBinding.Bindings.Add(new Binding("CreatedAt"));
            // Adding CurrentCulture as a second source makes the converter run again when the
            // culture changes, so existing timestamps are reformatted without reloading the
            // messages.
            timeBinding.Bindings.Add(new Binding("CurrentCulture") { Source = LocalizationService.Instance });
            timeText.Bind(TextBlock.TextProperty, timeBinding);
            stack.Children.Add(timeText);

            // User avatar, shown for the user's own messages
            var userAvatar = new Border
            {
                Width = 40,
                Height = 40,
                Margin = new Thickness(5, 15, 5, 10),
                CornerRadius = new CornerRadius(20),
                ClipToBounds = true,
                VerticalAlignment = VerticalAlignment.Bottom
            };
            Grid.SetColumn(userAvatar, 1);
            userAvatar.Bind(IsVisibleProperty, new Binding("IsUser"));
            content.Children.Add(userAvatar);

            var avatarPanel = new Panel();
            userAvatar.Child = avatarPanel;

            avatarPanel.Children.Add(new Image
            {
                Stretch = Stretch.UniformToFill,
                Source = LoadAsset("avares://SollaTro/Assets/Images/avatar.png")
            });

            var customAvatar = new Image
            {
                Stretch = Stretch.UniformToFill
            };
            // The source is the view itself, not the message, so every user message shows the same
            // custom avatar.
            customAvatar.Bind(Image.SourceProperty, new Binding { Source = this, Path = UserAvatarProperty.Name });
            // The image is hidden while UserAvatar is null, so the default image layered beneath
            // it in the same Panel shows instead.
            customAvatar.Bind(IsVisibleProperty, new Binding { Source = this, Path = UserAvatarProperty.Name, Converter = ObjectConverters.IsNotNull });
            avatarPanel.Children.Add(customAvatar);

            return root;
        }

        /// <summary>
        /// Opens the avares resource stream and decodes it into a new Bitmap. Each built message
        /// item therefore gets its own decoded copy of the image.
        /// </summary>
        private static Bitmap LoadAsset(string uri)
        {
            return new Bitmap(AssetLoader.Open(new Uri(uri)));
        }
    }
}
