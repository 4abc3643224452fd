// Stand-in for the host's ICommandPresentationContext, and a context that records what is added to
// it as an indented outline, so the example and the tests can see the content a provider adds.
using System;
using System.Collections.Generic;
using NationalInstruments.CommonModel;
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.SourceModel;

namespace NationalInstruments.Shell
{
    public interface ICommandPresentationContext
    {
        IDisposable AddConfigurationPaneContent();

        IDisposable AddMessagesPaneContent();

        IDisposable AddGroupForMessage(MessageDescriptor message);

        IDisposable AddGroup(ICommandEx group);

        IDisposable AddGroup(ICommandEx group, CommandPresenterFactory layout);

        void Add(ICommandEx command);

        void Add(ICommandEx command, CommandPresenterFactory visualFactory);
    }

    /// <summary>
    /// Records the content added for the selected content, one line per item, indented by scope.
    /// </summary>
    public sealed class RecordingCommandPresentationContext : ICommandPresentationContext
    {
        private readonly ISystemModelContent _selection;
        private int _depth;

        public RecordingCommandPresentationContext(ISystemModelContent selection = null)
        {
            _selection = selection;
        }

        /// <summary>Gets the lines recorded.</summary>
        public List<string> Lines { get; } = new List<string>();

        /// <summary>Gets the commands added, in order.</summary>
        public List<ICommandEx> Commands { get; } = new List<ICommandEx>();

        public IDisposable AddConfigurationPaneContent() => Open("configuration pane");

        public IDisposable AddMessagesPaneContent() => Open("messages pane");

        public IDisposable AddGroupForMessage(MessageDescriptor message) => Open($"for message {message}");

        public IDisposable AddGroup(ICommandEx group) => Open($"group {Describe(group)}");

        public IDisposable AddGroup(ICommandEx group, CommandPresenterFactory layout) => Open($"group {Describe(group)} [{layout}]");

        public void Add(ICommandEx command) => Record(command, null);

        public void Add(ICommandEx command, CommandPresenterFactory visualFactory) => Record(command, visualFactory);

        private void Record(ICommandEx command, CommandPresenterFactory visualFactory)
        {
            Commands.Add(command);
            Lines.Add(new string(' ', 2 * _depth) + Describe(command) + (visualFactory == null ? string.Empty : $" [{visualFactory}]"));
        }

        private IDisposable Open(string scope)
        {
            Lines.Add(new string(' ', 2 * _depth) + scope);
            _depth++;
            return new DisposeAction(() => _depth--);
        }

        private string Describe(ICommandEx command) =>
            command is IDescribedCommand described ? described.Describe(_selection) : $"{command.UniqueId} \"{command.LabelTitle}\"";
    }

    /// <summary>A command that shows more than its label, such as its text or checked state, when recorded.</summary>
    public interface IDescribedCommand
    {
        /// <summary>Describes the command as the pane shows it for the selected content.</summary>
        string Describe(ISystemModelContent selection);
    }
}
