using UnityEngine;
using GartaLin.Classes;
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;

namespace GartaLin.Interfaces
{
    /// <summary>
    /// What HintService reads from the object it shows a hint for.
    /// </summary>
    public interface IHintable
    {
        Vector3 GetHintPosition();
        string GetHeader();
        string GetDescription();
        string GetRequireString();
        Resource[] GetRequire();
        WorkerEntity.eWorkerType GetWorkerType();
        string GetProduceString();
        Resource[] GetProduce();
        string GetWillProduceString();
        Resource[] GetWillProduce();
        string GetStackString();
        Resource[] GetStack();
    }

    /// <summary>
    /// A map object that TaskService can give a task to.
    /// </summary>
    public interface ITaskTarget
    {
        GameObject gameObject { get; }
        WorkerEntity.eWorkerType GetWorkerType();
        Resource[] GetRequire();
        Resource[] GetProduce();
        float GetInteractCount();
        bool IsWorkAvailable();
        bool IsWorkAvailableForBot();
        eAvailableStatus OnTryPushTask();
        void SetupTask(Brain brain);
        void OnTaskStatus(Task.eTaskStatus taskStatus);
        void OnTaskProgress(float progress);
        void OnWorkerAnimatorEvent(string ev);
    }
}

namespace GartaLin.Services
{
    /// <summary>
    /// A target of OutlineHintService.
    /// </summary>
    public interface IOutlineHintable
    {
        eHintType GetHintType();
        float GetHintScale();
        Vector3 GetOutlineHintPosition();
        eAvailableStatus IsOutlineAvailable();
    }
}
