/*
 * Builds a new observable collection of contractor work items for the given parent view model, one
 * new item per entry in the source list. Each new item gets its contractor name and work type id
 * from the shared ReportData contractor list, and every other field from the source item.
 */
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Services;
using SafetyProduct.ViewModels.Inspections.Contractors;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SafetyProduct.Legacy.Adapters
{
    public class ContractorsworkItemAdapter
    {
        public static ObservableCollection<AuditFormContractorWorkItem> BackEndModelToContractorsCollectionVM(ContractorsViewModel parentVM, List<AuditFormContractorWorkItem> contractorsWorkItemsList)
        {
            var resultList = new ObservableCollection<AuditFormContractorWorkItem>();
            foreach (AuditFormContractorWorkItem item in contractorsWorkItemsList)
            {
                AuditFormContractorWorkItem newContractor = new AuditFormContractorWorkItem(parentVM);

                // The contractor is matched on ID; with no match, ContractorName and WorkTypeId
                // are set to null instead of throwing.
                ContractorResponse relatedContractorRequest = ReportData.SharedInstance.ContractorList.FirstOrDefault(ctr => ctr.ID == item.ContractorId);
                newContractor.ContractorName = relatedContractorRequest?.Name;
                newContractor.ContractorId = item.ContractorId;
                newContractor.FinishedPercent = item.FinishedPercent;
                newContractor.WorkersNumber = item.WorkersNumber;
                // The work type id comes from the shared contractor record, while the work type
                // name on the next line is kept from the source item.
                newContractor.WorkTypeId = relatedContractorRequest?.WorkTypeId;
                newContractor.WorkTypeName = item.WorkTypeName;
                newContractor.FormQuestionId = item.FormQuestionId;
                newContractor.Id = item.Id;

                resultList.Add(newContractor);
            }

            return resultList;
        }

    }
}
