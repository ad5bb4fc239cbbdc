/*
 * Declares BuildLang, six language codes with implicit values 0 to 5 in declaration order.
 */
namespace game
{
    public enum BuildLang
    {
        ENG,
        RUS,
        GER,
        KOR,
        FRE,
        NLD
    }
}
