/*
 * Keeps the user's credentials filter: three groups (credentials, facilities, employee groups),
 * each a titled list of checkbox items. The model is loaded lazily from a JSON string held by the
 * settings manager, or built empty when nothing usable is stored. The Get*Collection methods fill
 * each group from server lists. CastFilterCollectionForBackend and CastFilterCollectionForMobile
 * turn checked items into id lists and back. GetFiltersListText renders the checked names as
 * display text. SaveLocallyCredentialsFilterFullModel writes the model back to the same setting,
 * and ClearCredentialsFilter empties both the lists and the stored string.
 */
using Newtonsoft.Json;
using Prism.Ioc;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Enums;
using SafetyProduct.Models.Credentials;
using SafetyProduct.Models.DomainModels.CertificationManagement;
using SafetyProduct.Models.DomainModels.General;
using SafetyProduct.Models.UserSettings;
using SafetyProduct.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Adapters
{
    public sealed class CredentialsFilterService : ICredentialsFilterService
    {
        /// <summary>
        /// Resolved from the running App's container only when first needed. The property getter,
        /// ClearCredentialsFilter and SaveLocallyCredentialsFilterFullModel share it.
        /// </summary>
        private ISettingsManager _settingsManager;
        /// <summary>
        /// Backing field; null means not loaded yet. GetFiltersListText reads this field rather
        /// than the property, so it shows the no-filters text until the property has been read or
        /// set.
        /// </summary>
        private CredentialsFilterFullModel _credentialsFilterFullModel;

        public CredentialsFilterFullModel CredentialsFilterFullModel
        {
            get
            {
                // Loading happens only while the field is null, so assigning null through the
                // setter makes the next read reload from settings.
                if (_credentialsFilterFullModel == null)
                {
                    if (_settingsManager == null)
                    {
                        _settingsManager = (Xamarin.Forms.Application.Current as App).Container.Resolve<ISettingsManager>();
                    }

                    // An empty stored string skips deserialization. JSON that deserializes to null
                    // also falls through to the default model below.
                    if (!String.IsNullOrEmpty(_settingsManager.UsersCredentialsFilter))
                    {
                        _credentialsFilterFullModel = JsonConvert.DeserializeObject<CredentialsFilterFullModel>(_settingsManager.UsersCredentialsFilter);
                    }

                    if (_credentialsFilterFullModel == null)
                    {
                        // The default model has three empty groups, each with a localized title
                        // and its filter type. A read of this property therefore never returns
                        // null.
                        _credentialsFilterFullModel = new CredentialsFilterFullModel
                        {
                            CredentialsFilter = new CredentialFilterItem
                            {
                                Items = new ObservableCollection<CheckBoxItem>(),
                                Title = LocalizationStrings.Credentials,
                                CredentialsFilter = CredentialsFilterType.Credentials
                            },
                            EmployeeGroupsFilter = new CredentialFilterItem
                            {
                                Items = new ObservableCollection<CheckBoxItem>(),
                                Title = LocalizationStrings.UserGroups,
                                CredentialsFilter = CredentialsFilterType.Employee
                            },
                            FacilityFilter = new CredentialFilterItem
                            {
                                Items = new ObservableCollection<CheckBoxItem>(),
                                Title = LocalizationStrings.Facilities,
                                CredentialsFilter = CredentialsFilterType.Facility
                            },
                        };
                    }
                }
                return _credentialsFilterFullModel;
            }
            set
            {
                _credentialsFilterFullModel = value;
            }
        }

        /// <summary>
        /// For each group with checked items, appends "Title:\n", then each checked name followed
        /// by ", ", then a blank line. The groups come in the order credentials, facilities,
        /// employee groups.
        /// </summary>
        public string GetFiltersListText()
        {
            var result = new StringBuilder();
            if (_credentialsFilterFullModel != null)
            {
                if (_credentialsFilterFullModel.CredentialsFilter.Items.Where(f => f.IsChecked).Any())
                {
                    result = result.Append(_credentialsFilterFullModel.CredentialsFilter.Title + ":\n");
                    foreach (var credential in _credentialsFilterFullModel.CredentialsFilter.Items.Where(f => f.IsChecked))
                    {
                        result = result.Append(credential.Name);
                        result = result.Append(", ");
                    }
                    // Removes only the comma of the last ", ", leaving a trailing space. With
                    // names A and B, "A, B, " becomes "A, B ".
                    result.Remove(result.Length - 2, 1);
                    result.Append("\n");
                    result.Append("\n");
                }

                if (_credentialsFilterFullModel.FacilityFilter.Items.Where(f => f.IsChecked).Any())
                {

                    result = result.Append(_credentialsFilterFullModel.FacilityFilter.Title + ":\n");
                    foreach (var credential in _credentialsFilterFullModel.FacilityFilter.Items.Where(f => f.IsChecked))
                    {
                        result = result.Append(credential.Name);
                        result = result.Append(", ");
                    }
                    result.Remove(result.Length - 2, 1);
                    result.Append("\n");
                    result.Append("\n");
                }

                if (_credentialsFilterFullModel.EmployeeGroupsFilter.Items.Where(f => f.IsChecked).Any())
                {

                    result = result.Append(_credentialsFilterFullModel.EmployeeGroupsFilter.Title + ":\n");
                    foreach (var credential in _credentialsFilterFullModel.EmployeeGroupsFilter.Items.Where(f => f.IsChecked))
                    {
                        result = result.Append(credential.Name);
                        result = result.Append(", ");
                    }
                    result.Remove(result.Length - 2, 1);
                    result.Append("\n");
                    result.Append("\n");
                }

            }

            //remove empty chars
            if (result.Length > 4)
            {
                // Drops the "\n\n" after the last group. For example, "Credentials:\nA, B \n\n"
                // becomes "Credentials:\nA, B ".
                result.Remove(result.Length - 2, 2);
            }
            // Nothing was appended, either because the field is null or because no item is
            // checked, so the localized no-filters text is returned instead.
            if (result.Length == 0)
            {
                result = new StringBuilder(LocalizationStrings.NoFiltersSelected);
            }
            return result.ToString();
        }

        /// <summary>
        /// Goes through the property setter only; nothing is written to settings here.
        /// </summary>
        public void SetCredentialsFilterFullModel(CredentialsFilterFullModel fullModel)
        {
            CredentialsFilterFullModel = fullModel;
        }

        /// <summary>
        /// Clears the item lists of the loaded model, or of a freshly loaded one if none is loaded,
        /// and blanks the stored string. The in-memory model stays, so the Get*Collection methods
        /// will refill the now-empty lists with unchecked items.
        /// </summary>
        public void ClearCredentialsFilter()
        {
            _settingsManager = _settingsManager ?? (Xamarin.Forms.Application.Current as App).Container.Resolve<ISettingsManager>();
            CredentialsFilterFullModel.CredentialsFilter.Items.Clear();
            CredentialsFilterFullModel.EmployeeGroupsFilter.Items.Clear();
            CredentialsFilterFullModel.FacilityFilter.Items.Clear();

            _settingsManager.UsersCredentialsFilter = string.Empty;
        }

        /// <summary>
        /// Builds the list only when the group's items are null or empty; each item takes its ID
        /// from the model and has CertificationId 0. Otherwise the existing list is returned
        /// unchanged and collectionToConvert is ignored, so names added on the server do not appear
        /// until the list is cleared.
        /// </summary>
        public CredentialFilterItem GetEmployeeGroupsFilterCollection(List<NameApiModel> collectionToConvert)
        {
            //If when we want to create new filters collections, but already some items has been selected, dont forget them
            if ((CredentialsFilterFullModel.EmployeeGroupsFilter?.Items == null || CredentialsFilterFullModel.EmployeeGroupsFilter?.Items.Count == 0))
            {
                var resultList = new ObservableCollection<CheckBoxItem>();

                foreach (NameApiModel certificate in collectionToConvert)
                {
                    CheckBoxItem credential = new CheckBoxItem
                    {
                        IsChecked = false,
                        Name = certificate.Name,
                        ID = certificate.ID,
                        CertificationId = 0
                    };

                    resultList.Add(credential);
                }

                CredentialsFilterFullModel.EmployeeGroupsFilter.Items = resultList;
            }
            return CredentialsFilterFullModel.EmployeeGroupsFilter;
        }

        /// <summary>
        /// Unlike the other two groups, the credentials list is rebuilt on every call from
        /// collectionToConvert, skipping null entries. Items not in the new list drop out.
        /// </summary>
        public CredentialFilterItem GetFilterCetrificatesCollection(List<CertificateModel> collectionToConvert)
        {
            //If when we want to create new filters collections, but already some items has been selected, dont forget them
            if ((CredentialsFilterFullModel?.CredentialsFilter?.Items == null || CredentialsFilterFullModel?.CredentialsFilter?.Items?.Count == 0))
            {
                var resultList = new ObservableCollection<CheckBoxItem>();

                foreach (CertificateModel certificate in collectionToConvert)
                {
                    if (certificate != null)
                    {
                        CheckBoxItem credential = new CheckBoxItem
                        {
                            IsChecked = false,
                            Name = certificate.Name,
                            CertificationId = certificate.Id
                        };
                        resultList.Add(credential);
                    }
                }

                CredentialsFilterFullModel.CredentialsFilter.Items = resultList;
            }
            else
            {
                // Existing selections are carried over by CertificationId. If the old list has Id
                // 7 checked and the new list holds 7 and 9, then 7 comes back checked and 9
                // unchecked. With duplicate ids, the first match decides.
                var resultList = new ObservableCollection<CheckBoxItem>();
                foreach (CertificateModel item in collectionToConvert)
                {
                    if (item != null)
                    {
                        var isChecked = false;
                        var certifiationFilterCheck = CredentialsFilterFullModel?.CredentialsFilter?.Items?.FirstOrDefault(c => c.CertificationId == item?.Id);
                        if (certifiationFilterCheck != null)
                        {
                            isChecked = CredentialsFilterFullModel?.CredentialsFilter?.Items?.FirstOrDefault(c => c?.CertificationId == item?.Id)?.IsChecked ?? false;
                        }

                        CheckBoxItem credential = new CheckBoxItem
                        {
                            IsChecked = isChecked,
                            Name = item?.Name,
                            CertificationId = item.Id
                        };
                        resultList.Add(credential);
                    }
                }
                CredentialsFilterFullModel.CredentialsFilter.Items = resultList;
            }
            return CredentialsFilterFullModel.CredentialsFilter;
        }

        /// <summary>
        /// Follows the same fill-only-when-empty rule as the employee groups, and also copies
        /// BusinessUnitId and the facility Id into each item.
        /// </summary>
        public CredentialFilterItem GetFilterFacilitiessCollection(List<FacilityModel> collectionToConvert)
        {
            //If when we want to create new filters collections, but already some items has been selected, dont forget them
            if (CredentialsFilterFullModel.FacilityFilter?.Items == null || CredentialsFilterFullModel.FacilityFilter?.Items.Count == 0)
            {
                var resultList = new ObservableCollection<CheckBoxItem>();

                foreach (FacilityModel facility in collectionToConvert)
                {
                    CheckBoxItem credential = new CheckBoxItem
                    {
                        IsChecked = false,
                        Name = facility.Name,
                        BusinessUnitId = facility.BusinessUnitId,
                        ID = facility.Id,
                        CertificationId = 0
                    };
                    resultList.Add(credential);
                }

                CredentialsFilterFullModel.FacilityFilter.Items = resultList;
            }
            return CredentialsFilterFullModel.FacilityFilter;
        }

        /// <summary>
        /// Makes new group objects and new checkbox items with the five copied fields, so checking
        /// items in the copy does not change the source's items. A null source yields a model from
        /// the parameterless constructor, with none of the three groups assigned here. A non-null
        /// source must have all three groups and their item lists set.
        /// </summary>
        public CredentialsFilterFullModel CopyCredentialsFilterFullModel(CredentialsFilterFullModel itemToCopy)
        {
            if (itemToCopy == null)
            {
                return new CredentialsFilterFullModel();
            }

            var resultItem = new CredentialsFilterFullModel();

            resultItem.CredentialsFilter = new CredentialFilterItem();
            resultItem.CredentialsFilter.CredentialsFilter = itemToCopy.CredentialsFilter.CredentialsFilter;
            resultItem.CredentialsFilter.Title = itemToCopy.CredentialsFilter.Title;
            resultItem.CredentialsFilter.Items = new ObservableCollection<CheckBoxItem>();
            resultItem.CredentialsFilter.Items.AddRange(itemToCopy.CredentialsFilter.Items.Select(itemtoCopy => new CheckBoxItem
            {
                BusinessUnitId = itemtoCopy.BusinessUnitId,
                CertificationId = itemtoCopy.CertificationId,
                ID = itemtoCopy.ID,
                IsChecked = itemtoCopy.IsChecked,
                Name = itemtoCopy.Name
            }));

            resultItem.FacilityFilter = new CredentialFilterItem();
            resultItem.FacilityFilter.CredentialsFilter = itemToCopy.FacilityFilter.CredentialsFilter;
            resultItem.FacilityFilter.Title = itemToCopy.FacilityFilter.Title;
            resultItem.FacilityFilter.Items = new ObservableCollection<CheckBoxItem>();
            resultItem.FacilityFilter.Items.AddRange(itemToCopy.FacilityFilter.Items.Select(itemtoCopy => new CheckBoxItem
            {
                BusinessUnitId = itemtoCopy.BusinessUnitId,
                CertificationId = itemtoCopy.CertificationId,
                ID = itemtoCopy.ID,
                IsChecked = itemtoCopy.IsChecked,
                Name = itemtoCopy.Name
            }));

            resultItem.EmployeeGroupsFilter = new CredentialFilterItem();
            resultItem.EmployeeGroupsFilter.CredentialsFilter = itemToCopy.EmployeeGroupsFilter.CredentialsFilter;
            resultItem.EmployeeGroupsFilter.Title = itemToCopy.EmployeeGroupsFilter.Title;
            resultItem.EmployeeGroupsFilter.Items = new ObservableCollection<CheckBoxItem>();
            resultItem.EmployeeGroupsFilter.Items.AddRange(itemToCopy.EmployeeGroupsFilter.Items.Select(itemtoCopy => new CheckBoxItem
            {
                BusinessUnitId = itemtoCopy.BusinessUnitId,
                CertificationId = itemtoCopy.CertificationId,
                ID = itemtoCopy.ID,
                IsChecked = itemtoCopy.IsChecked,
                Name = itemtoCopy.Name
            }));

            return resultItem;
        }

        /// <summary>
        /// Serializes through the property, so an unloaded model is first loaded or created as the
        /// default. It is written to the same setting that the getter reads on its next lazy load.
        /// </summary>
        public void SaveLocallyCredentialsFilterFullModel()
        {
            _settingsManager = _settingsManager ?? (Xamarin.Forms.Application.Current as App).Container.Resolve<ISettingsManager>();
            _settingsManager.UsersCredentialsFilter = JsonConvert.SerializeObject(CredentialsFilterFullModel);
        }

        /// <summary>
        /// Credentials are identified by CertificationId; facilities and employee groups by ID cast
        /// to int. Only checked items are included, so an unfiltered model gives three empty lists.
        /// </summary>
        public CredentialFilterModel CastFilterCollectionForBackend()
        {
            var result = new CredentialFilterModel();

            if (CredentialsFilterFullModel != null)
            {
                result.CredentialIds = CredentialsFilterFullModel.CredentialsFilter.Items.Where(item => item.IsChecked).Select(item => item.CertificationId).ToList();
                result.FacilityIds = CredentialsFilterFullModel.FacilityFilter.Items.Where(item => item.IsChecked).Select(item => (int)item.ID).ToList();
                result.EmployeeGroupIds = CredentialsFilterFullModel.EmployeeGroupsFilter.Items.Where(item => item.IsChecked).Select(item => (int)item.ID).ToList();
            }
            return result;
        }

        /// <summary>
        /// Sets IsChecked on every existing item from membership in the model's id lists, so items
        /// not listed are unchecked. Ids without a matching item are ignored, and a null model
        /// leaves all selections as they were. The three id lists must be non-null.
        /// </summary>
        public void CastFilterCollectionForMobile(CredentialFilterModel model)
        {
            if (model != null)
            {
                foreach (var item in CredentialsFilterFullModel.CredentialsFilter.Items)
                {
                    // Credentials are matched on CertificationId, the same key
                    // CastFilterCollectionForBackend emits.
                    if (model.CredentialIds.Contains(item.CertificationId))
                    {
                        item.IsChecked = true;
                    }
                    else
                    {
                        item.IsChecked = false;
                    }
                }

                foreach (var item in CredentialsFilterFullModel.EmployeeGroupsFilter.Items)
                {
                    // Employee groups and facilities are matched on ID cast to int, mirroring the
                    // backend conversion.
                    if (model.EmployeeGroupIds.Contains((int)item.ID))
                    {
                        item.IsChecked = true;
                    }
                    else
                    {
                        item.IsChecked = false;
                    }
                }

                foreach (var item in CredentialsFilterFullModel.FacilityFilter.Items)
                {
                    if (model.FacilityIds.Contains((int)item.ID))
                    {
                        item.IsChecked = true;
                    }
                    else
                    {
                        item.IsChecked = false;
                    }
                }


            }
        }
    }
}
