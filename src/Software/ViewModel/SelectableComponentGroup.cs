using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// The package rows of one selection tab (add, update or remove), fixed when the group is made.
    /// </summary>
    internal sealed class SelectableComponentGroup : IEnumerable<SelectableComponentViewModel>
    {
        private readonly IReadOnlyList<SelectableComponentViewModel> _components;

        public SelectableComponentGroup(IEnumerable<SelectableComponentViewModel> components)
        {
            _components = components.ToList();
        }

        /// <summary>
        /// Gets whether the group has no rows, so the tab shows its "nothing to show" text.
        /// </summary>
        public bool IsEmpty => _components.Count == 0;

        public IEnumerator<SelectableComponentViewModel> GetEnumerator() => _components.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
