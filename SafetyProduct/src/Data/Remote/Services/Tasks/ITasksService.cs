/*
 * Contract for tasks: filtered listing, one task by id, task types, creation, deleting a task
 * update by log item id, reassignment and status updates. The write calls return object responses,
 * so their payload has no declared type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;
using SafetyProduct.Models.Tasks;

namespace SafetyProduct.Data.Remote.Services.Tasks
{
    public interface ITasksService
    {
        Task<IResponseData<TasksResponse>> GetFilteredTasksAsync(TaskApiFilterModel taskApiFilterModel);
        Task<IResponseData<SingleTaskModel>> GetTaskByIdAsync(int taskId);
        Task<IResponseData<List<TaskType>>> GetTasksAsync();
        Task<IResponseData<object>> CreateTaskAsync(CreateTaskModel model);
        Task<IResponseData<object>> DeleteTaskUpdateByIdAsync(int logItemId);
        Task<IResponseData<object>> ReassignTasksAsync(TaskReassignModel taskReassignModel);
        Task<IResponseData<object>> UpdateTaskStatusAsync(TaskUpdateModel taskUpdateModel);
    }
}
