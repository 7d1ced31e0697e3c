/*
 * Abstract PlayMaker action base that requires subclasses to implement ResolveDependencies.
 */
using HutongGames.PlayMaker;

namespace TellaDor.PlayMaker.Actions
{
    public abstract class JALTALORBaseFsmStateAction : FsmStateAction
    {
        public abstract void ResolveDependencies();
    }
}
