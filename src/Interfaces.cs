/*
 * Declares three one-member interfaces: a settable IsSpecial flag, a read-only N, and
 * usedAsPostOption.
 */
namespace BrewerUI
{
    public interface ISpecialObject
    {
        bool IsSpecial { get; set; }
    }

    public interface ISpecialObjectSkipN
    {
        int N { get; }
    }

    public interface IPostOptionInterface
    {
        void usedAsPostOption();
    }
}
