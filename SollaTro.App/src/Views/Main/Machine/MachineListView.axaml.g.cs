using System;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Data.Core;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Dto.Content.Machine;

namespace SollaTro.App.Views.Main.Machine;

public partial class MachineListView : UserControl
{
    private partial class XamlClosure_39
    {
        public static object Build_1(IServiceProvider? ctx)
            {
                return new SollaTro.App.Converters.Machine.MachineStatusToBrushConverter();
            }
        public static object Build_2(IServiceProvider? ctx)
            {
                return new SollaTro.App.Converters.Machine.OperatingSystemTextToIconConverter();
            }
        public static object Build_3(IServiceProvider? ctx)
            {
                return new SollaTro.App.Converters.Machine.OperatingSystemStatusToIconConverter();
            }
        public static object Build_4(IServiceProvider? ctx)
            {
                return new SollaTro.App.Converters.Machine.MachineStatusToTooltipConverter();
            }
        public static object Build_5(IServiceProvider? ctx)
            {
                return new SollaTro.App.Converters.Machine.MachineStatusToBlinkConverter();
            }
        public static object Build_6(IServiceProvider? ctx)
            {
                return new SollaTro.App.Converters.Machine.MachineStatusToLabelConverter();
            }
        public static object Build_7(IServiceProvider? ctx)
            {
                return new SollaTro.App.Converters.Machine.MachineExpandedConverter();
            }
        public static object Build_8(IServiceProvider? ctx)
            {
                return new SollaTro.App.Converters.Machine.MachineProcessingTextConverter();
            }
        public static object Build_9(IServiceProvider? ctx)
            {
                return new SollaTro.App.Converters.Machine.MachineBootingStatusTextConverter();
            }
        public static object Build_10(IServiceProvider? ctx)
            {
                return new SollaTro.App.Converters.Machine.MachineCreatingStatusTextConverter();
            }
        public static object Build_11(IServiceProvider? ctx)
            {
                return new SollaTro.App.Converters.Machine.MachineShuttingDownStatusTextConverter();
            }
        public static object Build_12(IServiceProvider? ctx)
            {
                return new SollaTro.App.Converters.Machine.MachineDisconnectedTooltipConverter();
            }
        public static object Build_13(IServiceProvider? ctx)
            {
                return new SollaTro.App.Converters.Machine.MachineTextErrorConverter();
            }
        public static object Build_14(IServiceProvider? ctx)
            {
                return new SollaTro.App.Converters.Machine.MachineSoftwareLicenseNameConverter();
            }
        public static object Build_15(IServiceProvider? ctx)
            {
                return new SollaTro.App.Converters.Machine.MachineRentalPlanTooltipConverter();
            }
        public static object Build_16(IServiceProvider? ctx)
            {
                return new SollaTro.App.Converters.LocalizationKeyConverter();
            }
        public static object Build_17(IServiceProvider? ctx)
            {
                return new SollaTro.App.Converters.LocalizedFormatConverter();
            }
        public static object Build_18(IServiceProvider? ctx)
            {
                var border = new Border();
                border.BeginInit();
                border.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue());
                border.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue());
                border.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue());
                border.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty).ProvideValue());

                var presenter = new ContentPresenter();
                presenter.BeginInit();
                border.Child = presenter;
                presenter.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, BindingPriority.Template);
                presenter.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                presenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty).ProvideValue());
                presenter.EndInit();

                border.EndInit();
                return border;
            }
        public static object Build_19(IServiceProvider? ctx)
            {
                var image = new Image();
                image.BeginInit();
                image.SetValue(Layoutable.HeightProperty, 16d, BindingPriority.Template);

                var iconBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder()
                    .Property(
                        new ClrPropertyInfo(nameof(MachineItemContextMenuDto.IconName), o => ((MachineItemContextMenuDto)o).IconName, null, typeof(string)),
                        PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                    .Build())
                {
                    DataType = typeof(MachineItemContextMenuDto),
                    Converter = SollaTro.App.Converters.ResourceKeyToImageConverter.Instance
                };
                image.Bind(Image.SourceProperty, iconBinding);

                image.EndInit();
                return image;
            }
        public static object Build_20(IServiceProvider? ctx)
            {
                var textBlock = new TextBlock();
                textBlock.BeginInit();

                var textBinding = new MultiBinding
                {
                    Converter = (IMultiValueConverter)new StaticResourceExtension("LocKey").ProvideValue(ctx!)
                };
                textBinding.Bindings.Add(new Binding("User.ItemStatus"));
                textBinding.Bindings.Add(new CompiledBindingExtension(new CompiledBindingPathBuilder()
                    .Property(
                        new ClrPropertyInfo(nameof(LocalizationService.Resources), o => ((LocalizationService)o).Resources, null, typeof(object)),
                        PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                    .Build())
                {
                    Source = LocalizationService.Instance
                });
                textBlock.Bind(TextBlock.TextProperty, textBinding);

                textBlock.EndInit();
                return textBlock;
            }
    }
}
