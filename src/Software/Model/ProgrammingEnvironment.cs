namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    internal class ProgrammingEnvironment
    {
    }
}
