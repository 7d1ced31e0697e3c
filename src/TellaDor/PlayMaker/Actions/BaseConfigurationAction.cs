/*
 * Gives PlayMaker actions a Zenject-injected IConfiguration property that subclasses such as
 * GetConfigurationValueAction read settings from.
 */
using HutongGames.PlayMaker;
using TellaDor.Configuration;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    public abstract class BaseConfigurationAction : FsmStateAction
    {
        [Inject]
        protected IConfiguration Configuration { get; set; }
    }
}
