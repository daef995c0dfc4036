/*
 * Builds the hazardous-material summary: the release country and nearest town, then one numbered
 * section for each material in the current statement. The constructor fills _mainStack with the
 * location labels and calls MaterialsPresentation for each material, which appends that material's
 * labels in order. Finally it inserts the stack at the top of ViewLayout. Each section shows
 * either estimated dimensions with a computed gallon figure or a plain amount with its unit. It
 * then shows where the material went and, when it entered water, the water amount and details.
 */
using System.Linq;
using Xamarin.Forms;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Model;
using SafetyProduct.Models.Draft;
using SafetyProduct.Resources;

namespace SafetyProduct.Cells.Summary_Cells
{
	public class AmountWithDimensionOptionQuestionView : SummaryPortionView
	{
		/// <summary>
		/// Created in the constructor before MaterialsPresentation runs, because that method
		/// appends to it.
		/// </summary>
		private StackLayout _mainStack;

		public AmountWithDimensionOptionQuestionView(QuestionObject question, int materialCount)
		{
			// A missing answer key shows an empty response instead of throwing.
			var country = ReportData.SharedInstance.CurrentStatementData.Answers.ContainsKey("HazMatCountry")
				? ReportData.SharedInstance.CurrentStatementData.Answers["HazMatCountry"]
				: string.Empty;
			var nearestCity = ReportData.SharedInstance.CurrentStatementData.Answers.ContainsKey("HazMatNearestCity")
				? ReportData.SharedInstance.CurrentStatementData.Answers["HazMatNearestCity"]
				: string.Empty;

			_mainStack = new StackLayout
			{
				Children =
					{
						new Label
						{
							FontFamily = Fonts.SummaryQuestionFont,
							FontSize = Fonts.SummaryQuestionFontSize,
							Text = LocalizationStrings.WhatCountryDidRelease,
							TextColor = App.LookupColor("BlueTextColor")
						},
						new Label
						{
							FontFamily = Fonts.SummaryResponseFont,
							FontSize = Fonts.SummaryResponseFontSize,
							Text = country,
							TextColor = App.LookupColor("BlueTextColor")
						},
						new Label
						{
							FontFamily = Fonts.SummaryQuestionFont,
							FontSize = Fonts.SummaryQuestionFontSize,
							Text = LocalizationStrings.WhatIsTownNearest,
							TextColor = App.LookupColor("BlueTextColor")
						},
						new Label
						{
							FontFamily = Fonts.SummaryResponseFont,
							FontSize = Fonts.SummaryResponseFontSize,
							Text = nearestCity,
							TextColor = App.LookupColor("BlueTextColor")
						}
					},
				Spacing = 2,
				Orientation = StackOrientation.Vertical
			};

			// materialCount only decides whether any materials are shown. The loop walks the whole
			// MaterialsDataList, so that list's count sets how many sections appear.
			if (materialCount > 0)
			{
				for (var i = 0; i < ReportData.SharedInstance.CurrentStatementData.MaterialsDataList.Count; i++)
				{
					var oneMaterial = ReportData.SharedInstance.CurrentStatementData.MaterialsDataList[i];

					// Sections are numbered from 1, so the third list entry is headed by the
					// HazardousMaterial string followed by 3.
					MaterialsPresentation(oneMaterial, i + 1);
				}
			}

			// Inserted at index 0 so the stack comes before any children ViewLayout already holds.
			ViewLayout.Children.Insert(0, _mainStack);
		}

		/// <summary>
		/// Returns an empty string when the unit list is null or has no unit with the given ID.
		/// </summary>
		private string GetUnitWithId(int id)
		{
			return ReportData.SharedInstance.IncidentUnits
				?.FirstOrDefault(m => m.ID == id)?.Name ?? string.Empty;
		}

		/// <summary>
		/// Appends one material's labels to _mainStack in display order: heading and name, amount
		/// released, release places, then water details when they apply.
		/// </summary>
		private void MaterialsPresentation(StatementMaterialViewModel oneMaterial, int materialNumber)
		{
			_mainStack.Children.Add(
				new Label
				{
					FontFamily = Fonts.SummaryQuestionFont,
					FontSize = Fonts.SummaryQuestionFontSize,
					Text = $"{LocalizationStrings.HazardousMaterial} {materialNumber}",
					TextColor = App.LookupColor("BlueTextColor"),
					Margin = new Thickness(0, 10, 0, 0)
				}); _mainStack.Children.Add(
				new Label
				{
					FontFamily = Fonts.SummaryResponseFont,
					FontSize = 15,
					Text = oneMaterial.HazMatText,
					TextColor = App.LookupColor("BlueTextColor")
				});
			_mainStack.Children.Add(
				new Label
				{
					FontFamily = Fonts.SummaryQuestionFont,
					FontSize = Fonts.SummaryQuestionFontSize,
					Text = $"{LocalizationStrings.AmountReleased}:",
					TextColor = App.LookupColor("BlueTextColor")
				});
			// A null estimate flag counts as false and takes the amount-with-unit branch below.
			if (oneMaterial.HazMatAmountReleasedEstimate != null && (bool)oneMaterial.HazMatAmountReleasedEstimate)
			{
				_mainStack.Children.Add(
					new Label
					{
						FontFamily = Fonts.SummaryResponseFont,
						FontSize = Fonts.SummaryQuestionFontSize,
						Text = $"{LocalizationStrings.Dimensions}:",
						TextColor = App.LookupColor("BlueTextColor")
					});
				_mainStack.Children.Add(
					new Label
					{
						FontFamily = Fonts.SummaryResponseFont,
						FontSize = 15,
						Text = $"{LocalizationStrings.Length}: {oneMaterial.HazMatLength}",
						TextColor = App.LookupColor("BlueTextColor")
					});
				_mainStack.Children.Add(
					new Label
					{
						FontFamily = Fonts.SummaryResponseFont,
						FontSize = 15,
						Text = $"{LocalizationStrings.Width}: {oneMaterial.HazMatWidth}",
						TextColor = App.LookupColor("BlueTextColor")
					});
				_mainStack.Children.Add(
					new Label
					{
						FontFamily = Fonts.SummaryResponseFont,
						FontSize = 15,
						Text = $"{LocalizationStrings.Depth}: {oneMaterial.HazMatDepth}",
						TextColor = App.LookupColor("BlueTextColor")
					});
				_mainStack.Children.Add(
					new Label
					{
						FontFamily = Fonts.SummaryResponseFont,
						FontSize = 15,
						Text = $"{CalculateGallonsText(oneMaterial)} {LocalizationStrings.Gallons}",
						TextColor = App.LookupColor("BlueTextColor")
					});
			}
			else
			{
				// This branch needs HazMatAmountReleasedUnitId to have a value, because .Value on
				// a null nullable throws InvalidOperationException.
				_mainStack.Children.Add(
					new Label
					{
						FontFamily = Fonts.SummaryResponseFont,
						FontSize = 15,
						Text = $"{oneMaterial.HazMatAmountReleased} {GetUnitWithId((oneMaterial?.HazMatAmountReleasedUnitId).Value)}",
						TextColor = App.LookupColor("BlueTextColor")
					});
			}
			_mainStack.Children.Add(
				new Label
				{
					FontFamily = Fonts.SummaryQuestionFont,
					FontSize = Fonts.SummaryQuestionFontSize,
					Text = $"{LocalizationStrings.WhereTheMaterialReleased}",
					TextColor = App.LookupColor("BlueTextColor")
				});

			// Each nullable flag adds its localized name only when true; null and false both give
			// an empty string.
			string isLand = oneMaterial.IsHazMatEnterLand != null && (bool)oneMaterial.IsHazMatEnterLand ? LocalizationStrings.Land : string.Empty;
			string isAir = oneMaterial.IsHazMatEnterAir != null && (bool)oneMaterial.IsHazMatEnterAir ? LocalizationStrings.Air : string.Empty;
			string isWater = oneMaterial.IsHazMatEnterWater != null && (bool)oneMaterial.IsHazMatEnterWater ? LocalizationStrings.Water : string.Empty;
			// Empty names are dropped before joining. With the land and water flags set the label
			// reads "Land, Water", and with no flags set the label is empty.
			string isTypes = string.Join(", ", (new[] {isLand, isAir, isWater }).Where(s => !string.IsNullOrEmpty(s)));
			_mainStack.Children.Add(
				new Label
				{
					FontFamily = Fonts.SummaryResponseFont,
					FontSize = 15,
					Text = isTypes,
					TextColor = App.LookupColor("BlueTextColor")
				});

			// Water details appear only when the water flag is true, and in that case
			// HazMatAmountEnterWaterUnitId must have a value.
			if (oneMaterial.IsHazMatEnterWater != null && (bool)oneMaterial.IsHazMatEnterWater)
			{
				_mainStack.Children.Add(
					new Label
					{
						FontFamily = Fonts.SummaryQuestionFont,
						FontSize = Fonts.SummaryQuestionFontSize,
						Text = $"{LocalizationStrings.HowMuchMaterial}",
						TextColor = App.LookupColor("BlueTextColor")
					});
				_mainStack.Children.Add(
					new Label
					{
						FontFamily = Fonts.SummaryResponseFont,
						FontSize = 15,
						Text = $"{oneMaterial.HazMatAmountEnterWater} {GetUnitWithId(oneMaterial.HazMatAmountEnterWaterUnitId.Value)}",
						TextColor = App.LookupColor("BlueTextColor")
					});
				_mainStack.Children.Add(
					new Label
					{
						FontFamily = Fonts.SummaryQuestionFont,
						FontSize = Fonts.SummaryQuestionFontSize,
						Text = $"{LocalizationStrings.WhatWaterReleased}",
						TextColor = App.LookupColor("BlueTextColor")
					});
				_mainStack.Children.Add(
					new Label
					{
						FontFamily = Fonts.SummaryResponseFont,
						FontSize = Fonts.SummaryQuestionFontSize,
						Text = oneMaterial.HazMatWater,
						TextColor = App.LookupColor("BlueTextColor")
					});
			}
		}

		/// <summary>
		/// Width and length are each multiplied by 12 and depth is not, then the product is divided
		/// by 231 and formatted with two decimal places. A missing width, length or depth counts as
		/// zero, which gives 0.00.
		/// </summary>
		private string CalculateGallonsText(StatementMaterialViewModel oneMaterial)
		{
			return (oneMaterial.HazMatWidth.GetValueOrDefault() * 12 * oneMaterial.HazMatLength.GetValueOrDefault() * 12 * oneMaterial.HazMatDepth.GetValueOrDefault() / 231)
				.ToString("F2");
		}
	}
}
