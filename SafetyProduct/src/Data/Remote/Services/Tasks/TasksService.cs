/*
 * Wraps the server's task endpoints: listing task types, loading a filtered list of tasks,
 * fetching one task, and creating, reassigning, updating the status of, or deleting a task log
 * entry. Each method calls one HTTP verb on the shared base class, serializes any model argument
 * as a JSON body, and returns the response, or null when anything throws. Only the filtered list
 * is post-processed. It fills two display fields using the local clock and the employee list
 * cached on ReportData.SharedInstance, so assigner names appear only if that list is already
 * loaded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models.Tasks;

namespace SafetyProduct.Data.Remote.Services.Tasks
{
    public class TasksService : BaseHttpService<FendenexClientLocator>, ITasksService
    {
        public TasksService(FendenexClientLocator clientLocator) : base(clientLocator)
        {
        }

        public async Task<IResponseData<object>> DeleteTaskUpdateByIdAsync(int logItemId)
        {
            IResponseData<object> resp = null;
            try
            {
                // The log item id is a path segment, not a query value.
                resp = await DeleteAsync<object>($"/api/TaskLogApi/{logItemId}");
            }
            catch (System.Exception e)
            {
                // ignored
            }

            return resp;
        }

        public async Task<IResponseData<TasksResponse>> GetFilteredTasksAsync(TaskApiFilterModel taskApiFilterModel)
        {
            IResponseData<TasksResponse> resp = null;
            try
            {
                var json = new JsonContent(taskApiFilterModel);
                resp = await PostAsync<TasksResponse>("/api/tasksapi/loadTasks", null, json);
                // Post-processing runs only on a successful response. A failed response is
                // returned unchanged, and null Data or Values is skipped.
                if (resp?.IsSuccess == true)
                {
                    resp.Data?.Values?.ForEach(task =>
                    {
                        // Compares against local DateTime.Now, so a task due at 09:00 counts as
                        // past once local time passes 09:00.
                        task.IsDueDateInPast = System.DateTime.Now > task.DueDate;
                    });
                    resp.Data?.Values?.ForEach(task =>
                    {
                        // Matches the employee whose EmployeeId string equals AssignedBy converted
                        // to text; for example, AssignedBy 42 matches EmployeeId "42". With no
                        // match, or with no cached employee list, the name stays null.
                        task.UserAssignedByFullName = ReportData.SharedInstance.EmployeeList?.FirstOrDefault(e =>
                            e.EmployeeId == task?.AssignedBy.ToString())?.FullName;
                    });
                }
            }
            catch (System.Exception e)
            {
                // ignored
            }

            return resp;
        }

        public async Task<IResponseData<SingleTaskModel>> GetTaskByIdAsync(int taskId)
        {
            IResponseData<SingleTaskModel> resp = null;
            try
            {
                // The task id is sent as the id query value.
                resp = await GetAsync<SingleTaskModel>($"api/TasksApi/GetTask?id={taskId}");
            }
            catch (System.Exception e)
            {
                // ignored
            }

            return resp;
        }

        public async Task<IResponseData<List<TaskType>>> GetTasksAsync()
        {
            IResponseData<List<TaskType>> resp = null;
            try
            {
                resp = await GetAsync<List<TaskType>>($"/api/TasksApi/");
            }
            catch (System.Exception e)
            {
                // ignored
            }

            return resp;
        }

        public async Task<IResponseData<object>> ReassignTasksAsync(TaskReassignModel taskReassignModel)
        {
            IResponseData<object> resp = null;
            try
            {
                var json = new JsonContent(taskReassignModel);
                // The reassign model goes as the body of a PUT.
                resp = await PutAsync<object>("/reassignTask", null, json);
            }
            catch (System.Exception e)
            {
                // ignored
            }

            return resp;
        }

        public async Task<IResponseData<object>> UpdateTaskStatusAsync(TaskUpdateModel taskUpdateModel)
        {
            IResponseData<object> resp = null;
            try
            {
                var json = new JsonContent(taskUpdateModel);
                resp = await PutAsync<object>("/api/TasksApi/UpdateTaskStatus", null, json);
            }
            catch (System.Exception e)
            {
                // ignored
            }
            return resp;
        }

        public async Task<IResponseData<object>> CreateTaskAsync(CreateTaskModel model)
        {
            IResponseData<object> resp = null;
            try
            {
                var json = new JsonContent(model);
                // Creation also uses PUT, sent to the path held in HttpMethods.CreateTaskModel.
                resp = await PutAsync<object>(HttpMethods.CreateTaskModel, null, json);
            }
            catch (System.Exception e)
            {
                // ignored
            }

            return resp;
        }
    }
}
