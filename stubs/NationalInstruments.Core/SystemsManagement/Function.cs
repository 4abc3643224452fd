// Stand-in for the host's Function: a function a job ran, with its arguments and result.
namespace NationalInstruments.SystemsManagement
{
    public class Function
    {
        public Function(string name, IFunctionArgs arguments, FunctionResult result)
        {
            Name = name;
            Arguments = arguments;
            Result = result;
        }

        public string Name { get; }

        public IFunctionArgs Arguments { get; }

        public FunctionResult Result { get; }
    }
}
