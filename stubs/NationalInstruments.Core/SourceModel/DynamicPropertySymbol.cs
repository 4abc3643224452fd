// Stand-in for the host's DynamicPropertySymbol: the name of a typed value kept on model content.
using System.Xml.Linq;

namespace NationalInstruments.SourceModel
{
    /// <summary>A named value kind on model content; equal by reference.</summary>
    public abstract class DynamicPropertySymbol
    {
        protected DynamicPropertySymbol(XName name)
        {
            Name = name;
        }

        /// <summary>Gets the qualified name of the symbol.</summary>
        public XName Name { get; }

        /// <summary>Starts a symbol of the given value type.</summary>
        public static DynamicPropertySymbolBuilder<T> CreateBuilder<T>(string name, XNamespace xmlNamespace)
        {
            return new DynamicPropertySymbolBuilder<T>(new DynamicPropertySymbol<T>(xmlNamespace + name));
        }

        public override string ToString() => Name.LocalName;
    }

    /// <summary>A symbol whose value has type <typeparamref name="T"/>.</summary>
    public sealed class DynamicPropertySymbol<T> : DynamicPropertySymbol
    {
        internal DynamicPropertySymbol(XName name)
            : base(name)
        {
        }
    }

    /// <summary>Sets the options of a new symbol.</summary>
    public sealed class DynamicPropertySymbolBuilder<T>
    {
        private readonly DynamicPropertySymbol<T> _symbol;

        internal DynamicPropertySymbolBuilder(DynamicPropertySymbol<T> symbol)
        {
            _symbol = symbol;
        }

        public DynamicPropertySymbolBuilder<T> AsNonCopyable() => this;

        public DynamicPropertySymbolBuilder<T> AsNonPersistent() => this;

        public DynamicPropertySymbolBuilder<T> WithSynchronization() => this;

        public DynamicPropertySymbolBuilder<T> WithSerializer(object serializer) => this;

        public DynamicPropertySymbol<T> ToSymbol() => _symbol;
    }
}
