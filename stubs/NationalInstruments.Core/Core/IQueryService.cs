// Stand-in for the host's IQueryService: a bag of services looked up by type.
using System.Collections.Generic;

namespace NationalInstruments.Core
{
    public interface IQueryService
    {
        /// <summary>Gets the services of type <typeparamref name="T"/>.</summary>
        IEnumerable<T> QueryService<T>();
    }
}
