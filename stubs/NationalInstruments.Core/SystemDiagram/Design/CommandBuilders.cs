// Stand-in for the host's command builders of the system diagram's panes: commands that act on the
// selected content (disabled while a remote-system operation runs on its system), show a symbol's
// value as a check box, or show a text. The host evaluates them for the selection; CanExecute and
// Execute with the selection are the host's way in.
using System;
using NationalInstruments.Core;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemDiagram.Design
{
    /// <summary>A command of the system diagram's panes.</summary>
    public sealed class ContentCommand : ICommandEx, IDescribedCommand
    {
        internal ContentCommand(string labelTitle, string uniqueId, Func<ISystemModelContent, ISystemModelContent> contentSelector,
            Action<ISystemModelContent, DocumentEditSite> action, bool disabledWhenOperationInProgress,
            DynamicPropertySymbol<bool> readOnlySymbol, bool hiddenWhenValueNotFound, string text)
        {
            LabelTitle = labelTitle;
            UniqueId = uniqueId;
            ContentSelector = contentSelector ?? (c => c);
            Action = action;
            DisabledWhenOperationInProgress = disabledWhenOperationInProgress;
            ReadOnlySymbol = readOnlySymbol;
            HiddenWhenValueNotFound = hiddenWhenValueNotFound;
            Text = text;
        }

        public event EventHandler CanExecuteChanged;

        public string LabelTitle { get; }

        public string UniqueId { get; }

        public Func<ISystemModelContent, ISystemModelContent> ContentSelector { get; }

        public Action<ISystemModelContent, DocumentEditSite> Action { get; }

        public bool DisabledWhenOperationInProgress { get; }

        public DynamicPropertySymbol<bool> ReadOnlySymbol { get; }

        public bool HiddenWhenValueNotFound { get; }

        public string Text { get; }

        /// <summary>Runs the command's action on the content its selector picks from the selection.</summary>
        public void Execute(ISystemModelContent selection, DocumentEditSite site) => Action?.Invoke(ContentSelector(selection), site);

        /// <summary>Gets whether the command can run on the selection.</summary>
        public bool CanExecute(ISystemModelContent selection) => Action != null && !(DisabledWhenOperationInProgress && IsOperationInProgress(selection));

        public bool CanExecute(object parameter) => CanExecute(parameter as ISystemModelContent);

        public void Execute(object parameter) => Execute(parameter as ISystemModelContent, null);

        public string Describe(ISystemModelContent selection)
        {
            var description = $"{UniqueId} \"{LabelTitle}\"";
            if (Text != null)
            {
                return description + $": {Text}";
            }
            if (ReadOnlySymbol != null)
            {
                var content = selection == null ? null : ContentSelector(selection);
                return content != null && content.TryGetValue(ReadOnlySymbol, out var value) ? description + $" = {value}"
                    : description + (HiddenWhenValueNotFound ? " (hidden: not reported)" : " = (unknown)");
            }
            return description + (CanExecute(selection) ? string.Empty : " (disabled: an operation is in progress)");
        }

        /// <summary>Asks the host's remote-system operations whether one runs on the system of the content.</summary>
        private bool IsOperationInProgress(ISystemModelContent selection)
        {
            var content = selection == null ? null : ContentSelector(selection);
            var persistentSystemId = content == null ? null : DiscoveryUtilities.GetPersistentSystemIdForContent(content);
            var query = content?.Curator?.Host.GetSharedExportedValue<IRemoteSystemOperationStateQuery>();
            return persistentSystemId != null && query != null
                && query.IsOperationInProgress((RemoteSystemDialogTypes)~0, new RegisteredSystemAccessIdentifier(persistentSystemId));
        }
    }

    /// <summary>The settings the builders share.</summary>
    public abstract class ContentCommandBuilder<TBuilder>
        where TBuilder : ContentCommandBuilder<TBuilder>
    {
        protected string LabelTitle { get; private set; } = string.Empty;

        protected string UniqueId { get; private set; }

        protected Func<ISystemModelContent, ISystemModelContent> ContentSelector { get; private set; }

        public TBuilder WithLabelTitle(string labelTitle)
        {
            LabelTitle = labelTitle;
            return (TBuilder)this;
        }

        public TBuilder WithUniqueId(string domain, string name)
        {
            UniqueId = ContextHelpHelper.CreateCommandHelpId(domain, name);
            return (TBuilder)this;
        }

        public TBuilder WithContentSelector(Func<ISystemModelContent, ISystemModelContent> contentSelector)
        {
            ContentSelector = contentSelector;
            return (TBuilder)this;
        }
    }

    /// <summary>Builds a command that acts on the selected content.</summary>
    public class ContentActionCommandBuilder : ContentCommandBuilder<ContentActionCommandBuilder>
    {
        private Action<ISystemModelContent, DocumentEditSite> _action;
        private bool _disabledWhenOperationInProgress;

        public ContentActionCommandBuilder WithCommandAction(Action<ISystemModelContent, DocumentEditSite> action)
        {
            _action = action;
            return this;
        }

        public ContentActionCommandBuilder AsDisabledWhenOperationInProgress()
        {
            _disabledWhenOperationInProgress = true;
            return this;
        }

        public ICommandEx ToCommand() => new ContentCommand(LabelTitle, UniqueId, ContentSelector, _action, _disabledWhenOperationInProgress, null, false, null);
    }

    /// <summary>Builds a check box that shows a Boolean symbol of the selected content.</summary>
    public class CheckableCommandBuilder : ContentCommandBuilder<CheckableCommandBuilder>
    {
        private DynamicPropertySymbol<bool> _symbol;
        private bool _hiddenWhenValueNotFound;

        public CheckableCommandBuilder WithReadOnlySymbol(DynamicPropertySymbol<bool> symbol)
        {
            _symbol = symbol;
            return this;
        }

        public CheckableCommandBuilder AsHiddenWhenValueNotFound()
        {
            _hiddenWhenValueNotFound = true;
            return this;
        }

        public ICommandEx ToCommand() => new ContentCommand(LabelTitle, UniqueId, ContentSelector, null, false, _symbol, _hiddenWhenValueNotFound, null);
    }

    /// <summary>Builds a line of text.</summary>
    public class TextCommandBuilder : ContentCommandBuilder<TextCommandBuilder>
    {
        private string _text = string.Empty;

        public TextCommandBuilder WithText(string text)
        {
            _text = text;
            return this;
        }

        /// <summary>Sets where the text sits among its group's items; the recorded pane keeps them in the order added.</summary>
        public TextCommandBuilder WithWeight(double weight) => this;

        public ICommandEx ToCommand() => new ContentCommand(LabelTitle, UniqueId, null, null, false, null, false, _text);
    }
}
