/*
 * Base for PlayMaker actions that work on the context service. Zenject injects the context service
 * and configuration, and OnEnter calls the subclass's ExecuteContextOperation. That method must
 * call Finish itself, because the base never does.
 */
using HutongGames.PlayMaker;
using TellaDor.Configuration;
using TellaDor.Services;
using TellaDor.Services.Interop;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    public abstract class ContextFsmStateAction : FsmStateAction
    {
        [Inject]
        protected IContextService ContextService;

        [Inject]
        protected IConfiguration Configuration;

        protected IInterOpResult result;
        public abstract void ExecuteContextOperation();

        public override void OnEnter()
        {
            ExecuteContextOperation();
        }
    }
}
