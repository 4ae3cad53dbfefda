/*
 * Pairs an asset with an exchanged count, with no logic.
 */
namespace Vellatix.TrialXtreme
{
    public class ChestItem
    {
        public Asset item;
        public int exchanged;
    }
}
