namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    internal enum ProgrammingEnvironmentType
    {
    }
}
