/*
 * Category header entry for the system image list; when it carries no image id, a non-empty
 * description makes the selectors treat it as a top-level header, an empty one as an indented
 * category.
 */
namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    internal sealed class CategoryChoice : SystemImageChoice
    {
        private readonly string _description;

        public CategoryChoice(string title, string description, bool includeWhenFiltered) : base(null, title)
        {
            _description = description;
            IsCurrentlyInstalled = false;
            IsSupportedByCurrentApplication = includeWhenFiltered;
        }

        public override string Description => _description;
    }
}
