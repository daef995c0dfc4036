/*
 * Rebuilds a StatementData from a report draft stored as JSON text on a ReportDraftViewModel. It
 * also fills the app-wide ReportData.SharedInstance with the draft's audio link, facility and
 * location ids, draft id, photo lists and selected injury areas. ConvertDraftJsonToStatementData
 * is the one public entry point. It parses the JSON twice: once into the typed DraftDataClass kept
 * in the static _draftedInfo field, and once into a flat name/value dictionary whose simple
 * entries become statement answers. The private helpers all read _draftedInfo, so they only see
 * the right draft when called after that call has set the field. The steps run in a fixed order so
 * lists exist before they are filled, and an exception not caught by an inner handler makes the
 * whole conversion return null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Models;
using SafetyProduct.Models;
using SafetyProduct.Models.RemoteModels.General;

namespace SafetyProduct.Legacy.Adapters
{
    /// <summary>
    /// Holds no state besides _draftedInfo, which every conversion overwrites.
    /// </summary>
    public static class DraftDataAdapter
    {
        /// <summary>
        /// Typed view of the draft being converted. ConvertDraftJsonToStatementData replaces it at
        /// the start of each call, and every private helper reads it instead of taking it as a
        /// parameter, so they depend on that call having set it first. After a conversion it still
        /// refers to the last draft, and the same object is handed to the caller through
        /// report.ParsedDraftInfo.
        /// </summary>
        static DraftDataClass _draftedInfo;

        /// <summary>
        /// Returns a StatementData rebuilt from report.DraftData, or null when an exception reaches
        /// the outer handler, for example when DraftData is not valid JSON. Besides the return
        /// value it writes the audio path, facility ids, draft id, photo lists and injury areas
        /// into ReportData.SharedInstance and sets report.ParsedDraftInfo. The shared photo and
        /// injury lists are appended to rather than cleared, so entries they already hold stay in
        /// them.
        /// </summary>
        public static StatementData ConvertDraftJsonToStatementData(ReportDraftViewModel report)
        {

            try
            {
                // Answers is created here because the loop below adds to it directly; AllImageData
                // is left to InitStates.
                var statementData = new StatementData();
                statementData.Answers = new Dictionary<string, string>();
                // A fresh default instance is assigned first so that, if the typed parse below
                // throws, later steps read an empty draft instead of the one left from the
                // previous conversion.
                _draftedInfo = new DraftDataClass();

                try
                {
                    // Typed parse. A failure here, such as a JSON value that does not fit its
                    // declared property type, is swallowed and the default instance above stays in
                    // use. The untyped pass can still fill the answers while the date, ids, images
                    // and vehicles come from that default instance.
                    _draftedInfo = JsonConvert.DeserializeObject<DraftDataClass>(report.DraftData);
                }
                catch {

                }

                // Untyped parse of the same JSON into top-level property name and value pairs. It
                // sits outside any inner handler, so malformed JSON ends the conversion here
                // through the outer handler. Nested objects and arrays arrive as Json.NET tokens,
                // so calling ToString on them below yields their JSON text.
                var test = JsonConvert.DeserializeObject<Dictionary<string, object>>(report.DraftData);

                // Each property is handled in its own try block, so an exception while copying one
                // entry drops only that entry and the loop moves on to the next key.
                foreach (var item in test)
                {

                    try
                    {
                        // Only simple answer values are copied. Keys for lists, images, assets,
                        // people and other structured parts are skipped because the typed draft
                        // and the helpers below handle them. IncidentDate is skipped because it is
                        // re-added after the loop in a fixed format. Null values and empty arrays,
                        // whose text is exactly [], are left out, so the answers hold only
                        // filled-in fields.
                        if (item.Key != "ObservationTagList" &&
                            item.Key != "Contractors" &&
                            item.Key != "Contractors" &&
                            item.Key != "Facilities" &&
                            item.Key != "FacilityLocations" &&
                            item.Key != "WorkTypes" &&
                            item.Key != "Audio" &&
                            item.Key != "Images" &&
                            item.Key != "ImageIds" &&
                            item.Key != "Files" &&
                            item.Key  != "Supervisors" &&
                            item.Key != "HazmatUnits" &&
                            item.Key != "StatementMotorVehicles" &&                            
                            item.Key != "MotorvehicleAssetCategories" &&
                            item.Key != "TrailerAssetCategories" &&
                            item.Key != "MotorvehicleAssets" &&
                            item.Key != "TrailerAssets" &&
                            item.Key != "MotorVehicleImages" &&
                            item.Key != "TrailerImages" &&
                            item.Key != "CompanyCitationImages" &&
                            item.Key != "DriverCitationImages" &&
                            item.Key != "PreventativeActionImages" &&
                            item.Key != "SummaryDetails" &&
                            item.Key != "Employees" &&
                            item.Key != "BodyParts" &&
                            item.Key != "AllAssets" &&
                            item.Key != "AllAssetCategories" &&
                            item.Key != "StructuralAssets" &&
                            item.Key != "ContractorInfoModels" &&                            
                            item.Key != StatementProperties.IncidentDate &&  
                            item.Value != null &&
                            item.Value.ToString() != "[]")
                        {
                            // Primitive values are stored through their ToString, so they take
                            // .NET's text form; a JSON true, for example, becomes the answer text
                            // True.
                            statementData.Answers.Add(item.Key, item.Value.ToString());   
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }

                // Re-adds the incident date from the typed draft as year, month and day, a T,
                // 24-hour time, a space and the offset written like +02:00. Invariant culture
                // keeps the text the same whatever the device settings. The loop skipped this key,
                // so this Add cannot collide with a copied value; if the typed parse failed, the
                // value is the default date of the fresh instance.
                statementData.Answers.Add(StatementProperties.IncidentDate, _draftedInfo.IncidentDate.ToString("yyyy-MM-ddTHH:mm:ss zzz", CultureInfo.InvariantCulture));

                // Must run before the image loop and PrepareBodyParts, which add to AllImageData
                // and SelectedInjuryAreas without null checks of their own.
                InitStates(statementData);

                
                // AudioId is nullable; with no recording, both the statement's AudioId and the
                // shared audio path are left as they were.
                if (_draftedInfo.AudioId != null)
                {

                    statementData.AudioId = _draftedInfo.AudioId.Value;
                    // The configured base URL is used as a composite format string, so the
                    // download path carrying the file id is put in place of its {0} placeholder.
                    ReportData.SharedInstance.AudioRecordingFilepath =
                            String.Format(App.AppConfig.WebServiceBaseUrl, $"File/DownloadAudio?fileId={_draftedInfo.AudioId}");
                }

                // Copied straight from the typed draft, so after a failed typed parse this is the
                // default instance's value.
                ReportData.SharedInstance.SelectedFacilityId = _draftedInfo.FacilityId;


                // A missing location id becomes 0.
                ReportData.SharedInstance.FacilitiesLocationId = _draftedInfo.FacilitiesLocationId ?? 0;

                // Runs after the answer loop so the id taken from the report object replaces any
                // ReportDraftId value copied from the JSON.
                SetDraftId(statementData, report);

                // General images go to both the statement's AllImageData and the shared PhotoURLs;
                // both lists receive the same PhotoData object.
                if(_draftedInfo.Images != null)
                {
                    foreach (var image in _draftedInfo.Images)
                    {
                        var photo = new PhotoData() { ID = image.Id, ImageDescription = image.Description, ImageURI = image.ImageUrl };
                        statementData.AllImageData.Add(photo);

                        // Appended without clearing, so photos already in PhotoURLs from an
                        // earlier conversion remain ahead of these.
                        ReportData.SharedInstance.PhotoURLs.Add(photo);
                    }
                }

                
                // This loop and the next two fill only shared lists, not the StatementData, and
                // tag each photo with its ImageDataType; a null list in the draft adds nothing.
                if (_draftedInfo.PreventativeActionImages != null)
                {
                    foreach (var image in _draftedInfo.PreventativeActionImages)
                    {
                        var photo = new PhotoData() { ID = image.Id, ImageDescription = image.Description, ImageURI = image.ImageUrl, ImageDataType = ImageDataType.CAPAImage };
                        ReportData.SharedInstance.CAPAPhotoURLs.Add(photo);
                    }
                }

                // Company citation images are tagged DidEmployeeReciveACitation and go to
                // EmployeeCitationURLs.
                if (_draftedInfo.CompanyCitationImages != null)
                {
                    foreach (var image in _draftedInfo.CompanyCitationImages)
                    {
                        var photo = new PhotoData() { ID = image.Id, ImageDescription = image.Description, ImageURI = image.ImageUrl, ImageDataType = ImageDataType.DidEmployeeReciveACitation };
                        ReportData.SharedInstance.EmployeeCitationURLs.Add(photo);
                    }
                }
                // Driver citation images are tagged DidThirdPartyReciveACitation and go to
                // ThirdPartyCitationURLs.
                if (_draftedInfo.DriverCitationImages != null)
                {
                    foreach (var image in _draftedInfo.DriverCitationImages)
                    {
                        var photo = new PhotoData() { ID = image.Id, ImageDescription = image.Description, ImageURI = image.ImageUrl, ImageDataType = ImageDataType.DidThirdPartyReciveACitation };
                        ReportData.SharedInstance.ThirdPartyCitationURLs.Add(photo);
                    }
                }
               


                // Text form of the same FacilityId given to SelectedFacilityId above.
                statementData.FacilityId = _draftedInfo.FacilityId.ToString();

                // Relies on InitStates having created SelectedInjuryAreas.
                PrepareBodyParts();
                // Looks up asset names in ReportData.SharedInstance.AssetsList. If that list is
                // null while a vehicle has an AssetCategoryId, FirstOrDefault throws and the whole
                // conversion returns null.
                CreateMotorVehicle(statementData);

                // Hands the typed draft back to the caller on the report object.
                report.ParsedDraftInfo = _draftedInfo;
                // Runs last, so the materials list is set only when every earlier step succeeded.
                CreateMultyMaterials(statementData);
                return statementData;
                
            }
            catch {
                // Any failure above, such as duplicate photo keys in CreateMotorVehicle, ends here
                // with null and no partial StatementData. Shared state written before the failure
                // stays as it is.
                return null;

            }


        }

        /// <summary>
        /// Assigns the draft's StatementMaterials to MaterialsDataList as they are; a null list in
        /// the draft leaves MaterialsDataList null.
        /// </summary>
        static void CreateMultyMaterials(StatementData statementData)
        {
            statementData.MaterialsDataList = _draftedInfo.StatementMaterials;
        }

        /// <summary>
        /// Builds one PhotoData per FileApiModel from its id, description and URL and appends it to
        /// AllImageData, which must already exist; a null list adds nothing. Unlike the general
        /// image loop in ConvertDraftJsonToStatementData, it does not add to the shared PhotoURLs.
        /// </summary>
        static void AddImges(StatementData statementData, List<FileApiModel> imageList)
        {
            if(imageList != null)
            {
                foreach (var image in imageList)
                {
                    var photo = new PhotoData() { ID = image.Id, ImageDescription = image.Description, ImageURI = image.ImageUrl};
                    statementData.AllImageData.Add(photo);
                }
            }
        }

        /// <summary>
        /// Records the report's ID as the shared ReportDraftId and puts the same value, as text,
        /// into the statement's answers.
        /// </summary>
        static void SetDraftId(StatementData statementData, ReportDraftViewModel report)
        {
            ReportData.SharedInstance.ReportDraftId = report.ID;
            // The existing key is removed first because Dictionary.Add throws on a key already
            // present, which happens when the draft JSON carried ReportDraftId and the answer loop
            // copied it.
            if (statementData.Answers.ContainsKey(StatementProperties.ReportDraftId))
            {
                statementData.Answers.Remove(StatementProperties.ReportDraftId);
            }

            statementData.Answers.Add(StatementProperties.ReportDraftId, ReportData.SharedInstance.ReportDraftId.ToString());
        }

        /// <summary>
        /// Creates only lists that are still null; lists that already exist, including
        /// SelectedInjuryAreas from an earlier conversion, keep their contents.
        /// </summary>
        static void InitStates(StatementData statementData)
        {
            if (statementData.AllImageData == null)
                statementData.AllImageData = new List<PhotoData>();

            if(ReportData.SharedInstance.SelectedInjuryAreas == null)
                ReportData.SharedInstance.SelectedInjuryAreas = new List<InjuryArea>();
        }
        /// <summary>
        /// Builds one MotorVehicleStatementDataModel per draft vehicle, in draft order, each with a
        /// display name, a flat answer dictionary, trailer photos and photos keyed by the image
        /// slot they match. When the draft has no vehicles, the method returns without touching
        /// VehicleDataList or CurrentVehicleData.
        /// </summary>
        static void CreateMotorVehicle(StatementData statementData)
        {
            if (_draftedInfo.StatementMotorVehicles != null && _draftedInfo.StatementMotorVehicles.Count > 0)
            {
                // A new list is made whenever there are vehicles, so a conversion never merges
                // vehicles into an earlier list.
                statementData.VehicleDataList = new List<MotorVehicleStatementDataModel>();

                foreach (var item in _draftedInfo.StatementMotorVehicles)
                {
                    string vehicleName = string.Empty;
                    // Vehicles with an asset category are named from the matching entry in the
                    // shared AssetsList; the others use the make and model typed into the draft.
                    if (item.AssetCategoryId != null)
                    {
                                                
                        // The match is on AssetId. When nothing matches, vehicle is null and both
                        // parts concatenate as empty text, giving the name made of a single space.
                        var vehicle = ReportData.SharedInstance.AssetsList.FirstOrDefault(a => a.ID == item?.AssetId);
                        vehicleName = vehicle?.Manufacturer + " " +vehicle?.ModelNumber;
                    }
                    else
                    {
                        // Null parts concatenate as empty text, so a make ABC with no model gives
                        // the name "ABC ".
                        vehicleName = item.Make + " "+ item.Model; 
                    }

                    // PhotoURLs is keyed by slot name, so each slot can hold at most one photo.
                    var vehicleData = new MotorVehicleStatementDataModel()
                    {
                        Answers = new Dictionary<string, string>(),
                        PhotoURLs = new Dictionary<string, PhotoData>(),
                        Name = vehicleName
                    };


                    // Every field is copied under its own name whether or not it is set. Unset
                    // fields are stored as null values and set ones through ToString; the keys are
                    // all distinct, so none of these Add calls can collide.
                    vehicleData.Answers.Add("AnotherEmployeeId", item.AnotherEmployeeId?.ToString());
                    vehicleData.Answers.Add("AnotherEmployeeWasDriving", item.AnotherEmployeeWasDriving?.ToString());
                    vehicleData.Answers.Add("AssetCategoryId", item.AssetCategoryId?.ToString());
                    vehicleData.Answers.Add("AssetId", item.AssetId?.ToString());
                    vehicleData.Answers.Add("BackDescription", item.BackDescription?.ToString());
                    vehicleData.Answers.Add("CompanyAsset", item.CompanyAsset?.ToString());
                    vehicleData.Answers.Add("Contractor", item.Contractor?.ToString());
                    vehicleData.Answers.Add("ContractorId", item.ContractorId?.ToString());
                    vehicleData.Answers.Add("ContractorName", item.ContractorName?.ToString());
                    vehicleData.Answers.Add("ContractorWasDriving", item.ContractorWasDriving?.ToString());
                    vehicleData.Answers.Add("ContractorWorkTypeId", item.ContractorWorkTypeId?.ToString());
                    vehicleData.Answers.Add("ContractorWorkTypeName", item.ContractorWorkTypeName?.ToString());
                    vehicleData.Answers.Add("DamageDescription", item.DamageDescription?.ToString());
                    vehicleData.Answers.Add("DriverLicenseBackDescription", item.DriverLicenseBackDescription?.ToString());
                    vehicleData.Answers.Add("DriverLicenseDescription", item.DriverLicenseDescription?.ToString());
                    vehicleData.Answers.Add("DriversContactInformation", item.DriversContactInformation?.ToString());
                    vehicleData.Answers.Add("DriversContactInformationISOCode", item.DriversContactInformationISOCode?.ToString());
                    vehicleData.Answers.Add("DriversName", item.DriversName?.ToString());
                    vehicleData.Answers.Add("FrontDescription", item.FrontDescription?.ToString());
                    vehicleData.Answers.Add("InsuranceBackDescription", item.InsuranceBackDescription?.ToString());
                    vehicleData.Answers.Add("InsuranceDescription", item.InsuranceDescription?.ToString());
                    vehicleData.Answers.Add("IsCompanyVehicle", item.IsCompanyVehicle?.ToString());
                    vehicleData.Answers.Add("LeftSideDescription", item.LeftSideDescription?.ToString());
                    vehicleData.Answers.Add("Make", item.Make?.ToString());
                    vehicleData.Answers.Add("Model", item.Model?.ToString());
                    vehicleData.Answers.Add("MotorVehicleInvolvedOption", item.MotorVehicleInvolvedOption?.ToString());
                    vehicleData.Answers.Add("OtherAsset", item.OtherAsset?.ToString());
                    vehicleData.Answers.Add("RightSideDescription", item.RightSideDescription?.ToString());                    
                    vehicleData.Answers.Add("SelfWasDriving", item.SelfWasDriving?.ToString());
                    vehicleData.Answers.Add("StatementId", item.StatementId?.ToString());
                    vehicleData.Answers.Add("ThirdPartyWasDriving", item.ThirdPartyWasDriving?.ToString());
                    vehicleData.Answers.Add("TowAddress", item.TowAddress?.ToString());
                    vehicleData.Answers.Add("TowCompany", item.TowCompany?.ToString());
                    vehicleData.Answers.Add("TowContactInfo", item.TowContactInfo?.ToString());
                    vehicleData.Answers.Add("TowContactInfoISOCode", item.TowContactInfoISOCode?.ToString());
                    vehicleData.Answers.Add("TrailerCategoryId", item.TrailerCategoryId?.ToString());
                    vehicleData.Answers.Add("TrailerDamageDescription", item.TrailerDamageDescription?.ToString());
                    vehicleData.Answers.Add("TrailerId", item.TrailerId?.ToString());                    
                    vehicleData.Answers.Add("VinDescription", item.VinDescription?.ToString());
                    vehicleData.Answers.Add("WasTrailerAttached", item.WasTrailerAttached?.ToString());
                    vehicleData.Answers.Add("WasVehicleTowed", item.WasVehicleTowed?.ToString());
                    vehicleData.Answers.Add("Year", item.Year?.ToString());

                    // Keeps the draft-level trailer images whose Id appears in this vehicle's
                    // TrailerImages id list. A null draft list makes trailerImages null. A null
                    // vehicle list makes Contains yield null, which the == true test treats as no
                    // match, giving an empty list.
                    var trailerImages = _draftedInfo.TrailerImages?.Where(img => item.TrailerImages?.Contains(img.Id) == true).ToList();
                    if (trailerImages != null && trailerImages.Count > 0)
                    {

                        // The matching ids are stored as a JSON array, in the order of the
                        // draft-level list and only when at least one matched; for example ids 4
                        // and 7 become the text [4,7].
                        var ids = trailerImages.Select((img) => { return img.Id; }).ToList<int>();
                        vehicleData.Answers.Add("TrailerImages", JsonConvert.SerializeObject(ids));
                    }

                    // Each matched trailer image is also added to TrailerPhotoURLs, tagged as a
                    // trailer image; an empty match list adds nothing.
                    if (trailerImages != null)
                    {
                        foreach (var image in trailerImages)
                        {
                            var photo = new PhotoData() { ID = image.Id, ImageDescription = image.Description, ImageURI = image.ImageUrl, ImageDataType = ImageDataType.TrailerImages };
                            // TrailerPhotoURLs is not set in the initializer above, so adding here
                            // relies on the model providing the list itself.
                            vehicleData.TrailerPhotoURLs.Add(photo);
                        }
                    }



                    //All Cars Front, left, Right, Back

                    var front = _draftedInfo.MotorVehicleImages?.Where(photo=>photo.Id == item.FrontImageId);

                    // Each slot from here on follows one pattern: the draft-level
                    // MotorVehicleImages are filtered by the id this vehicle stores for the slot,
                    // and a match is added under the slot's name. A null image list or no matching
                    // id leaves the slot out of PhotoURLs. Two draft images with the same id would
                    // make the second Add throw for a duplicate key, ending the conversion with
                    // null.
                    if (front != null)
                    {
                        foreach (var image in front)
                        {
                            var photo = new PhotoData() { ID = image.Id, ImageDescription = image.Description, ImageURI = image.ImageUrl };
                            vehicleData.PhotoURLs.Add("FrontImageId", photo);
                            
                        }
                    }

                    // The back view is matched on BackImageId and stored under BackImageId.
                    var back = _draftedInfo.MotorVehicleImages?.Where(photo => photo.Id == item.BackImageId);

                    if (back != null)
                    {
                        foreach (var image in back)
                        {
                            var photo = new PhotoData() { ID = image.Id, ImageDescription = image.Description, ImageURI = image.ImageUrl };
                            vehicleData.PhotoURLs.Add("BackImageId", photo);
                        }
                    }

                    // The left side view is matched on LeftSideImageId.
                    var left = _draftedInfo.MotorVehicleImages?.Where(photo => photo.Id == item.LeftSideImageId);

                    if (left != null)
                    {
                        foreach (var image in left)
                        {
                            var photo = new PhotoData() { ID = image.Id, ImageDescription = image.Description, ImageURI = image.ImageUrl };
                            vehicleData.PhotoURLs.Add("LeftSideImageId", photo);
                        }
                    }

                    // The right side view is matched on RightSideImageId.
                    var right = _draftedInfo.MotorVehicleImages?.Where(photo => photo.Id == item.RightSideImageId);
                    if (right != null)
                    {
                        foreach (var image in right)
                        {
                            var photo = new PhotoData() { ID = image.Id, ImageDescription = image.Description, ImageURI = image.ImageUrl };
                            vehicleData.PhotoURLs.Add("RightSideImageId", photo);
                        }
                    }

                    //Driver
                    var driverLicenseBack = _draftedInfo.MotorVehicleImages?.Where(photo => photo.Id == item.DriverLicenseBackImageId);

                    // The driver licence slots draw on the same MotorVehicleImages list as the
                    // vehicle views; only the id used for matching differs.
                    if (driverLicenseBack != null)
                    {
                        foreach (var image in driverLicenseBack)
                        {
                            var photo = new PhotoData() { ID = image.Id, ImageDescription = image.Description, ImageURI = image.ImageUrl };
                            vehicleData.PhotoURLs.Add("DriverLicenseBackImageId", photo);
                        }
                    }

                    // The licence front is matched on DriverLicenseImageId.
                    var driverLicense = _draftedInfo.MotorVehicleImages?.Where(photo => photo.Id == item.DriverLicenseImageId);

                    if (driverLicense != null)
                    {
                        foreach (var image in driverLicense)
                        {
                            var photo = new PhotoData() { ID = image.Id, ImageDescription = image.Description, ImageURI = image.ImageUrl };
                            vehicleData.PhotoURLs.Add("DriverLicenseImageId", photo);
                        }
                    }

                    //Insurance

                    var insuranceInsuranceBackImage = _draftedInfo.MotorVehicleImages?.Where(photo => photo.Id == item.InsuranceBackImageId);

                    // The insurance slots use the same shared list and matching rule.
                    if (insuranceInsuranceBackImage != null)
                    {
                        foreach (var image in insuranceInsuranceBackImage)
                        {
                            var photo = new PhotoData() { ID = image.Id, ImageDescription = image.Description, ImageURI = image.ImageUrl };
                            vehicleData.PhotoURLs.Add("InsuranceBackImageId", photo);
                        }
                    }

                    // The insurance front is matched on InsuranceImageId.
                    var insuranceImage = _draftedInfo.MotorVehicleImages?.Where(photo => photo.Id == item.InsuranceImageId);

                    if (insuranceImage != null)
                    {
                        foreach (var image in insuranceImage)
                        {
                            var photo = new PhotoData() { ID = image.Id, ImageDescription = image.Description, ImageURI = image.ImageUrl };
                            vehicleData.PhotoURLs.Add("InsuranceImageId", photo);
                        }
                    }

                    //Vin
                    var vinImage = _draftedInfo.MotorVehicleImages?.Where(photo => photo.Id == item.VinImageId);

                    // The VIN photo is the last slot filled for each vehicle.
                    if (vinImage != null)
                    {
                        foreach (var image in vinImage)
                        {
                            var photo = new PhotoData() { ID = image.Id, ImageDescription = image.Description, ImageURI = image.ImageUrl };
                            vehicleData.PhotoURLs.Add("VinImageId", photo);
                        }
                    }


                    // OrderNumber is the vehicle's zero-based position, read before the Add, so
                    // three vehicles get 0, 1 and 2.
                    vehicleData.OrderNumber = statementData.VehicleDataList.Count;
                    statementData.VehicleDataList.Add(vehicleData);
                    
                }

                // The last vehicle built becomes the current one; the list cannot be empty here
                // because the outer check required at least one vehicle.
                statementData.CurrentVehicleData = statementData.VehicleDataList[statementData.VehicleDataList.Count - 1];
            }
        }

        /// <summary>
        /// Adds an InjuryArea to the shared SelectedInjuryAreas for each body-part flag set in the
        /// draft, one check per flag in the order written below; a null BodyParts adds nothing. The
        /// list is neither cleared nor checked for existing entries, so an area already present is
        /// added again when its flag is set.
        /// </summary>
        static void PrepareBodyParts()
        {
            if (_draftedInfo.BodyParts != null)
            {
                // Each flag maps to the InjuryArea member of the same name, so a flag added to
                // BodyParts is restored only once it gets its own check here.
                if (_draftedInfo.BodyParts.Back_Head)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Head);
                }
                if (_draftedInfo.BodyParts.Back_Left_Elbow)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Left_Elbow);
                }


                if (_draftedInfo.BodyParts.Back_Left_Fingers)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Left_Fingers);
                }


                if (_draftedInfo.BodyParts.Back_Left_Forearm)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Left_Forearm);
                }


                if (_draftedInfo.BodyParts.Back_Left_Hand)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Left_Hand);
                }


                if (_draftedInfo.BodyParts.Back_Left_Knee)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Left_Knee);
                }


                if (_draftedInfo.BodyParts.Back_Left_Lower_Leg)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Left_Lower_Leg);
                }


                if (_draftedInfo.BodyParts.Back_Left_Shoulder)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Left_Shoulder);
                }


                if (_draftedInfo.BodyParts.Back_Left_Thigh)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Left_Thigh);
                }


                if (_draftedInfo.BodyParts.Back_Left_Upper_Arm)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Left_Upper_Arm);
                }


                if (_draftedInfo.BodyParts.Back_Neck)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Neck);
                }


                if (_draftedInfo.BodyParts.Back_Right_Elbow)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Right_Elbow);
                }


                if (_draftedInfo.BodyParts.Back_Right_Fingers)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Right_Fingers);
                }


                if (_draftedInfo.BodyParts.Back_Right_Forearm)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Right_Forearm);
                }


                if (_draftedInfo.BodyParts.Back_Right_Hand)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Right_Hand);
                }


                if (_draftedInfo.BodyParts.Back_Right_Knee)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Right_Knee);
                }


                if (_draftedInfo.BodyParts.Back_Right_Lower_Leg)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Right_Lower_Leg);
                }


                if (_draftedInfo.BodyParts.Back_Right_Shoulder)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Right_Shoulder);
                }


                if (_draftedInfo.BodyParts.Back_Right_Thigh)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Right_Thigh);
                }


                if (_draftedInfo.BodyParts.Back_Right_Upper_Arm)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Right_Upper_Arm);
                }


                if (_draftedInfo.BodyParts.Buttocks)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Buttocks);
                }


                if (_draftedInfo.BodyParts.Center_Back)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Center_Back);
                }


                if (_draftedInfo.BodyParts.Chest)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Chest);
                }


                if (_draftedInfo.BodyParts.Eyes)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Eyes);
                }


                if (_draftedInfo.BodyParts.Forehead)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Forehead);
                }


                if (_draftedInfo.BodyParts.Front_Left_Elbow)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Left_Elbow);
                }


                if (_draftedInfo.BodyParts.Front_Left_Fingers)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Left_Fingers);
                }


                if (_draftedInfo.BodyParts.Front_Left_Foot)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Left_Foot);
                }


                if (_draftedInfo.BodyParts.Front_Left_Forearm)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Left_Forearm);
                }


                if (_draftedInfo.BodyParts.Front_Left_Knee)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Left_Knee);
                }


                if (_draftedInfo.BodyParts.Front_Left_Lower_Leg)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Left_Lower_Leg);
                }


                if (_draftedInfo.BodyParts.Front_Left_Palm)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Left_Palm);
                }


                if (_draftedInfo.BodyParts.Front_Left_Shoulder)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Left_Shoulder);
                }


                if (_draftedInfo.BodyParts.Front_Left_Thigh)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Left_Thigh);
                }


                if (_draftedInfo.BodyParts.Front_Left_Upper_Arm)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Left_Upper_Arm);
                }


                if (_draftedInfo.BodyParts.Front_Right_Elbow)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Right_Elbow);
                }


                if (_draftedInfo.BodyParts.Front_Right_Fingers)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Right_Fingers);
                }


                if (_draftedInfo.BodyParts.Front_Right_Foot)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Right_Foot);
                }


                if (_draftedInfo.BodyParts.Front_Right_Forearm)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Right_Forearm);
                }


                if (_draftedInfo.BodyParts.Front_Right_Knee)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Right_Knee);
                }


                if (_draftedInfo.BodyParts.Front_Right_Lower_Leg)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Right_Lower_Leg);
                }


                if (_draftedInfo.BodyParts.Front_Right_Palm)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Right_Palm);
                }


                if (_draftedInfo.BodyParts.Front_Right_Shoulder)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Right_Shoulder);
                }


                if (_draftedInfo.BodyParts.Front_Right_Thigh)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Right_Thigh);
                }


                if (_draftedInfo.BodyParts.Front_Right_Upper_Arm)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Right_Upper_Arm);
                }


                if (_draftedInfo.BodyParts.Groin)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Groin);
                }


                if (_draftedInfo.BodyParts.Left_Ankle)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Left_Ankle);
                }


                if (_draftedInfo.BodyParts.Left_Toes)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Left_Toes);
                }


                if (_draftedInfo.BodyParts.Lower_Back)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Lower_Back);
                }


                if (_draftedInfo.BodyParts.Mouth)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Mouth);
                }


                if (_draftedInfo.BodyParts.Neck)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Neck);
                }


                if (_draftedInfo.BodyParts.Right_Ankle)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Right_Ankle);
                }


                if (_draftedInfo.BodyParts.Right_Toes)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Right_Toes);
                }


                if (_draftedInfo.BodyParts.Stomach)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Stomach);
                }


                if (_draftedInfo.BodyParts.Back_Top_Head)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Top_Head);
                }


                if (_draftedInfo.BodyParts.Left_Ear)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Left_Ear);
                }


                if (_draftedInfo.BodyParts.Right_Ear)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Right_Ear);
                }
                if (_draftedInfo.BodyParts.Nose)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Nose);
                }

              

                // The wrist, front ankle and hip checks come after the rest, so when set those
                // areas land at the end of the list.
                if (_draftedInfo.BodyParts.Front_Left_Wrist)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Left_Wrist);
                }


                if (_draftedInfo.BodyParts.Front_Right_Wrist)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Right_Wrist);
                }


                if (_draftedInfo.BodyParts.Back_Left_Wrist)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Left_Wrist);
                }


                if (_draftedInfo.BodyParts.Back_Right_Wrist)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Back_Right_Wrist);
                }


                if (_draftedInfo.BodyParts.Front_Left_Ankle)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Left_Ankle);
                }


                if (_draftedInfo.BodyParts.Front_Right_Ankle)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Front_Right_Ankle);
                }

                // Hip flags are checked last; Right_Hip, when set, is always the final area added.
                if(_draftedInfo.BodyParts.Left_Hip)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Left_Hip);
                }

                if (_draftedInfo.BodyParts.Right_Hip)
                {
                    ReportData.SharedInstance.SelectedInjuryAreas.Add(InjuryArea.Right_Hip);
                }
            }
        }
    }
}
