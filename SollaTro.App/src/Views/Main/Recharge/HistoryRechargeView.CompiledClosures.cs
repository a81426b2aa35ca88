/*
 * Builds pieces of the HistoryRechargeView markup at runtime: three payment and localization
 * converter instances, and a template whose root is a Border holding a centred ContentPresenter.
 * Each Build method first creates a context that names the view's axaml resource. The context
 * takes the view as its root object when the service provider supplies one. The template's Border
 * and presenter take their look and content from the control they are applied to through template
 * bindings.
 */
using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using SollaTro.App.Converters;
using SollaTro.App.Converters.Payment;

namespace SollaTro.App.Views.Main.Recharge;

public partial class HistoryRechargeView : UserControl
{
    /// <summary>
    /// Populates the view: aux is used when set, otherwise auy runs with a root service provider
    /// created from null.
    /// </summary>
    private static void auz(HistoryRechargeView obj)
    {
        // The early return means auy never runs once aux is set.
        if (aux != null) { aux(obj); return; }
        auy(XamlIlRuntimeHelpers.CreateRootServiceProviderV3(null), obj);
    }

    private partial class XamlClosure_54
    {
        public static object? Build_1(IServiceProvider? _)
        {
            // Every Build method creates its context first, so the view is resolved as root object
            // the same way for converters and templates.
            var __context = CreateContext(_);
            return (global::SollaTro.App.Converters.Payment.TransactionStatusToBrushConverter)(new global::SollaTro.App.Converters.Payment.TransactionStatusToBrushConverter());
        }
        public static CompiledAvaloniaXaml.XamlIlContext.Context<HistoryRechargeView> CreateContext(IServiceProvider? _)
        {
            // The context carries the view's axaml resource URI and a one-element object array
            // holding aid.Singleton.
            var __context = new CompiledAvaloniaXaml.XamlIlContext.Context<HistoryRechargeView>(_, new object[] { CompiledAvaloniaXaml.aen.aid.Singleton }, "avares://SollaTro/Views/Main/Recharge/HistoryRechargeView.axaml");
            // With a null provider, or one lacking IRootObjectProvider, RootObject stays unset.
            if (_ != null)
            {
                var __rootProvider = _.GetService(typeof(IRootObjectProvider));
                if (__rootProvider != null)
                {
                    // The explicit cast throws InvalidCastException if the provider's root object
                    // is some other non-null type.
                    __context.RootObject = (HistoryRechargeView)((IRootObjectProvider)__rootProvider).RootObject;
                }
            }
            return __context;
        }
        public static object? Build_2(IServiceProvider? _)
        {
            var __context = CreateContext(_);
            return (global::SollaTro.App.Converters.LocalizationKeyConverter)(new global::SollaTro.App.Converters.LocalizationKeyConverter());
        }
        public static object? Build_3(IServiceProvider? _)
        {
            var __context = CreateContext(_);
            return (global::SollaTro.App.Converters.Payment.PaymentMethodToIconConverter)(new global::SollaTro.App.Converters.Payment.PaymentMethodToIconConverter());
        }
        public static object? Build_4(IServiceProvider? _)
        {
            var __context = CreateContext(_);
            // The Border is stored as IntermediateRoot before its properties and child are set.
            __context.IntermediateRoot = new Border();
            var __IRoot = (Border)__context.IntermediateRoot;
            ((ISupportInitialize)__IRoot).BeginInit();
            global::Avalonia.Controls.Border __IRoot_Instance = __IRoot;
            // These template bindings make the Border's background, border brush, thickness and
            // corner radius follow the templated control's values.
            __IRoot_Instance.Bind(Avalonia.Controls.Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue());
            __IRoot_Instance.Bind(Avalonia.Controls.Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue());
            __IRoot_Instance.Bind(Avalonia.Controls.Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue());
            __IRoot_Instance.Bind(Avalonia.Controls.Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty).ProvideValue());

            var __IRoot_ScopeObject0 = __IRoot;
            var __IRoot_Child_Content_ScopeObject1 = new ContentPresenter();
            ((ISupportInitialize)__IRoot_Child_Content_ScopeObject1).BeginInit();
            // The presenter is attached as the Border's child before its own bindings are set; its
            // EndInit runs before the Border's, so initialization closes inner-first.
            __IRoot_ScopeObject0.Child = __IRoot_Child_Content_ScopeObject1;
            // Content is bound at Template priority through rlm, so the presenter shows whatever
            // the templated ContentControl holds.
            CompiledAvaloniaXaml.XamlDynamicSetters.rlm(__IRoot_Child_Content_ScopeObject1, BindingPriority.Template, new TemplateBinding(ContentControl.ContentProperty).ProvideValue());
            // Centring is set at Template priority, so a local value or animation on the presenter
            // still overrides it.
            __IRoot_Child_Content_ScopeObject1.SetValue(Layoutable.HorizontalAlignmentProperty, Avalonia.Layout.HorizontalAlignment.Center, BindingPriority.Template);
            __IRoot_Child_Content_ScopeObject1.SetValue(Layoutable.VerticalAlignmentProperty, Avalonia.Layout.VerticalAlignment.Center, BindingPriority.Template);
            ((ISupportInitialize)__IRoot_Child_Content_ScopeObject1).EndInit();

            ((ISupportInitialize)__IRoot).EndInit();
            return __IRoot;
        }
    }
}
