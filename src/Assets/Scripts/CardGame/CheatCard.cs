/*
 * Declares ICheat, an interface with one parameterless void method for implementers to supply.
 */
namespace CardGame
{
    public interface ICheat
    {
        void NumPadEnterCheat();
    }
}
