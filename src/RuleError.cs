/*
 * Error codes with implicit values 0 to 3, where NESSUN_ERRORE is 0, the default value.
 */
namespace ReviLink2k25n
{
    public enum RuleError
    {
        NESSUN_ERRORE,
        PARAMETRO_NON_DEFINITO,
        PARAMETRO_NON_UNIVOCO,
        REGOLA_VUOTA,
    }
}
