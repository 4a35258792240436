/*
 * A two-member enum with implicit values Istanze = 0 and Tipi = 1.
 */
namespace ReviLink2k25n
{
    internal enum RiepilogoEnum
    {
        Istanze,
        Tipi
    }
}
