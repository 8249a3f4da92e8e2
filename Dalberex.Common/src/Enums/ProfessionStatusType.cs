/*
 * NotMentioned is declared first but equals 3; the default value 0 is Student.
 */
namespace Dalberex.Common.Enums
{
    public enum ProfessionStatusType
    {
        NotMentioned = 3,
        Student = 0,
        Employed = 1,
        UnEmployed = 2,
    }
}
