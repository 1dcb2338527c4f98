/*
 * Gives text blocks a right-click menu for editing the translations behind their text.
 * TranslatedText, when text editing is enabled for the session, watches its Text while loaded. On
 * each change it works out which TextKeys produced the text, using the Text binding's converter
 * parameter or bound value, or the DataContext, and flattens nested format and concatenation text
 * models. The keys go into TextKeyContext, whose change callback builds one edit item per key.
 * Clicking an item sends an EditTranslationMessage with that key over the default MvvmLight
 * messenger.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CALVAVO.Common;
using CALVAVO.Common.WPF;
using CALVAVO.Converters;
using CALVAVO.Language;
using CALVAVO.ViewModel.Messages;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.Controls
{
    /// <summary>
    /// Turns TextKeyContext into a context menu; filling the keys is left to subclasses.
    /// </summary>
    public class TranslatedTextBase : TextBlock
    {
        /// <summary>
        /// The change callback rebuilds the menu; TextChanged assigns a fresh array each time, so
        /// every text change triggers a rebuild.
        /// </summary>
        public static readonly DependencyProperty TextKeyContextProperty = DependencyProperty.Register("TextKeyContext", typeof(TextKey[]), typeof(TranslatedTextBase), new UIPropertyMetadata(null, TextKeyContextChanged));
        public static readonly DependencyPropertyDescriptor TextKeyContextPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(TranslatedTextBase.TextKeyContextProperty, typeof(TranslatedTextBase));
        public TextKey[] TextKeyContext
        {
            get
            {
                return (TextKey[])GetValue(TextKeyContextProperty);
            }
            set
            {
                SetValue(TextKeyContextProperty, value);
            }
        }




        /// <summary>
        /// Static callback required by the metadata; it forwards to the instance method.
        /// </summary>
        private static void TextKeyContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TranslatedTextBase)
            {
                (d as TranslatedTextBase).TextKeyContext_Changed(e);
            }
        }

        private void TextKeyContext_Changed(DependencyPropertyChangedEventArgs e)
        {
            ContextMenu cm = new ContextMenu();
            // Labels come from the translation table for the element's own Language, so they match
            // the displayed language.
            var culture = new CultureInfo(this.Language.IetfLanguageTag);
            var translation = Translations.Current[culture];
            if (this.TextKeyContext!=null) {
                foreach (var key in this.TextKeyContext) {

                    var item = new MenuItem();
                    string shortKeyValue = translation[key];
                    // Labels over 20 characters keep their first 17 plus "...", giving 20; a
                    // 25-character translation shows 17 characters and the ellipsis.
                    if (shortKeyValue.Length>20) {
                        shortKeyValue = shortKeyValue.Substring(0, 17) + "...";
                    }
                    item.Header = String.Format("Edit: \"{0}\"", shortKeyValue);
                    // The shared click handler reads the key back from here.
                    item.DataContext = key;
                    item.Click += menuItem_Click;
                    cm.Items.Add(item);
                }
            }
            // With no keys the menu is removed rather than left empty.
            if (cm.Items.Count > 0)
            {
                this.ContextMenu = cm;
            }
            else
            {
                this.ContextMenu = null;
			}
        }

        void menuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null && menuItem.DataContext is TextKey)
            {
                var textKey = (TextKey)menuItem.DataContext;
                // Any listener registered for EditTranslationMessage on the default messenger
                // handles the edit.
                var msg = FindMessenger();
                msg.Send<EditTranslationMessage>(new EditTranslationMessage(textKey));
            }
        }

        /// <summary>
        /// Find the correct instance of the messenger.
        /// </summary>
        public GalaSoft.MvvmLight.Messaging.IMessenger FindMessenger()
        {
            return GalaSoft.MvvmLight.Messaging.Messenger.Default;
        }

    }



    public class TranslatedText : TranslatedTextBase
    {
        public static readonly DependencyPropertyDescriptor TextPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));
        /// <summary>
        /// Read from SessionSettings on first access and cached for the process; later changes to
        /// the setting are not seen.
        /// </summary>
        private static bool? _enableTextEditing = default(bool?);
        public static bool EnableTextEditing
        {
            get
            {
                if (!_enableTextEditing.HasValue)
                {
                    _enableTextEditing = SessionSettings.EnableTextEditing;
                }

                return _enableTextEditing.Value;
            }
        }

        public TranslatedText()
        {

            // When editing is off at construction no handlers are attached, so TextKeyContext
            // stays null and no menu appears.
            if (EnableTextEditing)
            {
                Loaded += CustomTextBlock_Loaded;
                Unloaded += CustomTextBlock_Unloaded;
            }
        }



        void CustomTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // Text is watched only while loaded; the direct call computes keys for text already
            // present.
            TextPropertyDescriptor.AddValueChanged(this, this.TextChanged);
            this.TextChanged(this, new EventArgs());
        }

        void CustomTextBlock_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with AddValueChanged in Loaded, so the descriptor stops referencing an
            // unloaded element.
            TextPropertyDescriptor.RemoveValueChanged(this, this.TextChanged);
        }




        protected void TextChanged(object sender, EventArgs e)
        {
            // Exact comparison: only the tag "en" clears the menu, so "en-US" still gets keys.
            if (this.Language.IetfLanguageTag!="en") {
                TextKeyContext = EvaluateToTextKeys().ToArray();
            } else {
                TextKeyContext=null;
            }
        }

        IEnumerable<TextKey> EvaluateToTextKeys()
        {
            // Bound Text is traced through its binding; unbound Text falls back to the
            // DataContext.
            if (BindingOperations.IsDataBound(this, TextBlock.TextProperty))
            {
                var be = BindingOperations.GetBinding(this, TextBlock.TextProperty);
                // Proceeds only when the binding has no converter or uses Convert2String or
                // Label2String; any other converter yields no keys.
                if (!(be == null ||
                        (be != null && be.Converter != null && !
                            ((be.Converter is CALVAVO.Converters.Convert2String) || (be.Converter is CALVAVO.Converters.Label2String)))))
                {
                    be.ProvideValue(null);
                    if (be != null)
                    {
                        // A TextKey or TextVM converter parameter takes priority over the bound
                        // value.
                        if (be.ConverterParameter != null && be.ConverterParameter is TextKey)
                        {
                            yield return (TextKey)be.ConverterParameter;
                        }
                        else if (be.ConverterParameter != null && be.ConverterParameter is TextVM)
                        {
                            foreach (var textKey in TextKeyFromText(be.ConverterParameter as TextVM))
                                yield return textKey;
                        }
                        else
                        {
                            // Re-evaluates the path on the binding's explicit Source, otherwise on
                            // the DataContext.
                            var v = EvalPath(be.Source ?? this.DataContext, be.Path);
                            if (v is TextKey) yield return (TextKey)v;
                            else if (v is TextVM)
                            {
                                foreach (var textKey in TextKeyFromText(v as TextVM))
                                    yield return textKey;
                            }
                            else
                            {
                                // Other values go through Convert2String.ToTextVM; a null result
                                // yields nothing.
                                var textvm = Convert2String.ToTextVM(v);
                                if (textvm != null)
                                {
                                    foreach (var textKey in TextKeyFromText(textvm))
                                        yield return textKey;
                                }
                            }
                        }
                    }
                }
            }
            else if (this.DataContext is TextKey)
            {
                yield return (TextKey)this.DataContext;
            }
            else if (this.DataContext is TextVM)
            {
                foreach (var textKey in TextKeyFromText(this.DataContext as TextVM))
                    yield return textKey;
            }
        }


        public object EvalPath(object source, PropertyPath path)
        {
            // A null source gives null; a missing path gives the source itself.
            if (source == null)
                return null;
            if (path == null)
                return source;
            return BindingEvaluator.GetValue(source, path.Path);
        }

        /// <summary>
        /// Recursively flattens a text model into keys in order; null or other model types yield
        /// nothing. A FormatTextVM with Format keyed k1 and one argument keyed k2 yields k1, then
        /// k2.
        /// </summary>
        static IEnumerable<TextKey> TextKeyFromText(TextVM textvm)
        {
            if (textvm is KeyTextVM)
            {
                yield return (textvm as KeyTextVM).TextKey;
                yield break;
            }




            if (textvm is FormatTextVM)
            {
                FormatTextVM ftvm = (FormatTextVM)textvm;
                foreach (var key in TranslatedText.TextKeyFromText(ftvm.Format))
                {
                    yield return key;
                }
                foreach (var argvm in ftvm.Args)
                {
                    foreach (var key in TranslatedText.TextKeyFromText(argvm))
                    {
                        yield return key;
                    }
                }
            }

            if (textvm is ConcatTextVM)
            {
                var catvm = textvm as ConcatTextVM;
                foreach (var item in catvm.Items)
                {
                    foreach (var key in TranslatedText.TextKeyFromText(item))
                    {
                        yield return key;
                    }
                }
            }
        }
    }


}
