/*
 * Extension methods that turn enum values into display text, plus an attribute whose description
 * comes from the localized resources. ToName uses GetAttribute to read a DescriptionAttribute from
 * the enum member by reflection, and falls back to the member's identifier when there is none.
 * LocalizedDescriptionAttribute derives from DescriptionAttribute, so members tagged with it are
 * found by the same lookup and yield localized text. ReportTypeEnumerationToName and
 * BodyPartsToName do not read attributes; each maps values to LocalizationStrings properties by
 * hand. The attribute's ResourceManager is one static instance, created on first use and shared by
 * every attribute instance.
 */
using System;
using System.ComponentModel;
using System.Resources;
using SafetyProduct.Resources;
using System.Reflection;
using System.Linq;

namespace SafetyProduct.Enums
{
    public static class EnumHelper
    {
        /// <summary>
        /// Generic reflection lookup used by ToName; T may be any attribute type, and a subclass of
        /// T also matches because GetCustomAttributes filters by assignability.
        /// </summary>
        public static T GetAttribute<T>(this Enum value) where T : Attribute
        {
            var type = value.GetType();
            // The member is found by the text of value.ToString(). For a defined value this is its
            // identifier, e.g. "Incident". For a flags combination ("A, B") or an undefined number
            // ("5") no member has that name, GetMember returns an empty array, and the indexing
            // below throws IndexOutOfRangeException.
            var memInfo = type.GetMember(value.ToString());
            // Only the first member and the first matching attribute are used; if a member carries
            // several attributes of type T, the rest are ignored.
            var attributes = memInfo[0].GetCustomAttributes(typeof(T), false);
            // Returns null rather than throwing when the member has no attribute of type T, so
            // callers must check for null.
            return attributes.Length > 0
                ? (T)attributes[0]
                : null;
        }

        /// <summary>
        /// A member tagged with a description returns that text; an untagged member returns its
        /// identifier, e.g. an untagged value named Incident gives "Incident".
        /// </summary>
        public static string ToName(this Enum value)
        {
            DescriptionAttribute attribute = value.GetAttribute<DescriptionAttribute>();
            // With a LocalizedDescriptionAttribute whose key was not found, Description is null,
            // so this returns null instead of falling back to the identifier.
            return attribute == null ? value.ToString() : attribute.Description;
        }

        /// <summary>
        /// Tos the name for <see cref="ReportTypeEnumeration"/>
        /// </summary>
        /// <returns>The name</returns>
        /// <param name="value">Value</param>
        public static string ReportTypeEnumerationToName(this ReportTypeEnumeration value)
        {
            var resultName = string.Empty;

            // Each branch compares against one member. Any value other than the three handled
            // here, including an undefined number cast to the enum, reaches the final else.
            if (value == ReportTypeEnumeration.Observation)
            {
                // Observation is shown with the MakeUsBetter text rather than a string named after
                // the value itself.
                resultName = LocalizationStrings.MakeUsBetter;
            }
            else if (value == ReportTypeEnumeration.Incident)
            {
                resultName = LocalizationStrings.Incident;
            }
            else if (value == ReportTypeEnumeration.CloseCall)
            {
                resultName = LocalizationStrings.CloseCall;
            }
            else
            {
                // The None text is the fallback for every unhandled value, so this method never
                // returns the initial empty string.
                resultName = LocalizationStrings.None;
            }

            return resultName;
        }
        /// <summary>
        /// Maps each InjuryArea value to its localized label with a hand-written switch. There is
        /// no default branch, so a value without a case returns the empty string set first. A new
        /// InjuryArea member therefore needs a case here, or its label silently comes out empty.
        /// </summary>
        public static string BodyPartsToName(this InjuryArea value)
        {
            var resultString = string.Empty;

            // The group comments below only organise the cases; the order of cases has no effect
            // on the result.
            switch (value)
            {



                //Group 1. FRONT VIEW 
                case InjuryArea.Forehead:
                    resultString = LocalizationStrings.Forehead;
                    break;

                case InjuryArea.Eyes:
                    resultString = LocalizationStrings.Eyes;
                    break;

                case InjuryArea.Mouth:
                    resultString = LocalizationStrings.Mouth;
                    break;

                case InjuryArea.Neck:
                    resultString = LocalizationStrings.Neck;
                    break;

                case InjuryArea.Nose:
                    resultString = LocalizationStrings.Nose;
                    break;

                case InjuryArea.Left_Ear:
                    resultString = LocalizationStrings.LeftEar;
                    break;

                case InjuryArea.Right_Ear:
                    resultString = LocalizationStrings.RightEar;
                    break;

                case InjuryArea.Back_Head:
                    resultString = LocalizationStrings.BackHead;
                    break;

                case InjuryArea.Back_Top_Head:
                    resultString = LocalizationStrings.BackTopHead;
                    break;

                case InjuryArea.Back_Neck:
                    resultString = LocalizationStrings.BackNeck;
                    break;

                //Group 2.
                case InjuryArea.Chest:
                    resultString = LocalizationStrings.Chest;
                    break;

                case InjuryArea.Stomach:
                    resultString = LocalizationStrings.Stomach;
                    break;

                //Group 3.
                case InjuryArea.Front_Right_Wrist:
                    resultString = LocalizationStrings.FrontRightWrist;
                    break;

                case InjuryArea.Front_Left_Shoulder:
                    resultString = LocalizationStrings.FrontLeftShoulder;
                    break;

                case InjuryArea.Front_Left_Upper_Arm:
                    resultString = LocalizationStrings.FrontLeftUpperArm;
                    break;

                case InjuryArea.Front_Left_Elbow:
                    resultString = LocalizationStrings.FrontLeftElbow;
                    break;

                case InjuryArea.Front_Left_Forearm:
                    resultString = LocalizationStrings.FrontLeftForearm;
                    break;

                case InjuryArea.Front_Left_Wrist:
                    resultString = LocalizationStrings.FrontLeftWrist;
                    break;

                case InjuryArea.Front_Left_Palm:
                    resultString = LocalizationStrings.FrontLeftPalm;
                    break;

                case InjuryArea.Front_Left_Fingers:
                    resultString = LocalizationStrings.FrontLeftFingers;
                    break;

                case InjuryArea.Front_Right_Shoulder:
                    resultString = LocalizationStrings.FrontRightShoulder;
                    break;

                case InjuryArea.Front_Right_Upper_Arm:
                    resultString = LocalizationStrings.FrontRightUpperArm;
                    break;

                case InjuryArea.Front_Right_Elbow:
                    resultString = LocalizationStrings.FrontRightElbow;
                    break;

                case InjuryArea.Front_Right_Forearm:
                    resultString = LocalizationStrings.FrontRightForearm;
                    break;

                case InjuryArea.Front_Right_Palm:
                    resultString = LocalizationStrings.FrontRightPalm;
                    break;

                case InjuryArea.Front_Right_Fingers:
                    resultString = LocalizationStrings.FrontRightFingers;
                    break;

                //Group 4. Back View
                case InjuryArea.Center_Back:
                    resultString = LocalizationStrings.CenterBack;
                    break;

                case InjuryArea.Lower_Back:
                    resultString = LocalizationStrings.LowerBack;
                    break;

                case InjuryArea.Back_Right_Shoulder:
                    resultString = LocalizationStrings.BackRightShoulder;
                    break;

                case InjuryArea.Back_Right_Upper_Arm:
                    resultString = LocalizationStrings.BackRightUpperArm;
                    break;

                case InjuryArea.Back_Right_Elbow:
                    resultString = LocalizationStrings.BackRightElbow;
                    break;

                case InjuryArea.Back_Right_Forearm:
                    resultString = LocalizationStrings.BackRightForearm;
                    break;

                case InjuryArea.Back_Right_Wrist:
                    resultString = LocalizationStrings.BackRightWrist;
                    break;

                case InjuryArea.Back_Left_Wrist:
                    resultString = LocalizationStrings.BackLeftWrist;
                    break;

                case InjuryArea.Back_Right_Hand:
                    resultString = LocalizationStrings.BackRightHand;
                    break;
                case InjuryArea.Back_Right_Fingers:
                    resultString = LocalizationStrings.BackRightFingers;
                    break;


                case InjuryArea.Back_Left_Shoulder:
                    resultString = LocalizationStrings.BackLeftShoulder;
                    break;

                case InjuryArea.Back_Left_Upper_Arm:
                    resultString = LocalizationStrings.BackLeftUpperArm;
                    break;

                case InjuryArea.Back_Left_Elbow:
                    resultString = LocalizationStrings.BackLeftElbow;
                    break;

                case InjuryArea.Back_Left_Forearm:
                    resultString = LocalizationStrings.BackLeftForearm;
                    break;

                case InjuryArea.Back_Left_Hand:
                    resultString = LocalizationStrings.BackLeftHand;
                    break;

                case InjuryArea.Back_Left_Fingers:
                    resultString = LocalizationStrings.BackLeftFingers;
                    break;

                //Group 5. Hip View
                case InjuryArea.Groin:
                    resultString = LocalizationStrings.Groin;
                    break;

                case InjuryArea.Right_Hip:
                    resultString = LocalizationStrings.RightHip;
                    break;

                case InjuryArea.Front_Right_Thigh:
                    resultString = LocalizationStrings.FrontRightThigh;
                    break;

                case InjuryArea.Front_Left_Thigh:
                    resultString = LocalizationStrings.FrontLeftThigh;
                    break;

                case InjuryArea.Front_Left_Knee:
                    resultString = LocalizationStrings.FrontLeftKnee;
                    break;

                case InjuryArea.Front_Left_Lower_Leg:
                    resultString = LocalizationStrings.FrontLeftLowerLeg;
                    break;

                case InjuryArea.Front_Left_Foot:
                    // Resource keys do not always mirror the enum names: the front foot values use
                    // the keys worded as top of foot.
                    resultString = LocalizationStrings.LeftTopofFoot;
                    break;

                case InjuryArea.Left_Toes:
                    resultString = LocalizationStrings.LeftToes;
                    break;

                case InjuryArea.Left_Hip:
                    resultString = LocalizationStrings.LeftHip;
                    break;

                case InjuryArea.Right_Ankle:
                    resultString = LocalizationStrings.RightBottomofFoot;
                    break;

                case InjuryArea.Left_Ankle:
                    resultString = LocalizationStrings.LeftBottomofFoot;
                    break;

                case InjuryArea.Front_Right_Knee:
                    resultString = LocalizationStrings.FrontRightKnee;
                    break;

                case InjuryArea.Front_Right_Lower_Leg:
                    resultString = LocalizationStrings.FrontRightLowerLeg;
                    break;

                case InjuryArea.Front_Right_Foot:
                    resultString = LocalizationStrings.RightTopofFoot;
                    break;

                case InjuryArea.Right_Toes:
                    resultString = LocalizationStrings.RightToes;
                    break;

                //Group 6. Buttock View
                case InjuryArea.Buttocks:
                    resultString = LocalizationStrings.Buttocks;
                    break;

                case InjuryArea.Back_Right_Thigh:
                    resultString = LocalizationStrings.BackRightThigh;
                    break;

                case InjuryArea.Back_Right_Knee:
                    resultString = LocalizationStrings.BackRightKnee;
                    break;

                case InjuryArea.Back_Right_Lower_Leg:
                    resultString = LocalizationStrings.BackRightLowerLeg;
                    break;

                case InjuryArea.Back_Left_Thigh:
                    resultString = LocalizationStrings.BackLeftThigh;
                    break;

                case InjuryArea.Back_Left_Knee:
                    resultString = LocalizationStrings.BackLeftKnee;
                    break;

                case InjuryArea.Back_Left_Lower_Leg:
                    resultString = LocalizationStrings.BackLeftLowerLeg;
                    break;

                case InjuryArea.Front_Left_Ankle:
                    resultString = LocalizationStrings.FrontLeftAnkle;
                    break;

                case InjuryArea.Front_Right_Ankle:
                    resultString = LocalizationStrings.FrontRightAnkle;
                    break;

            }



            // Empty when no case matched, including for undefined numeric values.
            return resultString;
        }
    }

    // Custom description attribute that reads its text from the localized resource strings.
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Cached manager shared by all attribute instances; it stays null until the
        /// ResourceManager getter first runs.
        /// </summary>
        static ResourceManager resourceMan;

        /// <summary>
        /// EditorBrowsableState.Advanced only hides the property from default IntelliSense
        /// listings; it stays public and callable.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                // object.Equals(null, resourceMan) is true only while the field is null, so the
                // manager is built on first access and reused afterwards.
                if (object.Equals(null, resourceMan))
                {
                    //referencing the actual resource namespace.class and the file assembly to build the ResourceManager.
                    resourceMan = new ResourceManager("SafetyProduct.Resources.LocalizationStrings", typeof(LocalizationStrings).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Reads the key for the current UI culture. GetString returns null when no resource has
        /// that name, which leaves the attribute with a null description, and it throws
        /// ArgumentNullException for a null key.
        /// </summary>
        private static string Localize(string key)
        {
            return ResourceManager.GetString(key);
        }

        /// <summary>
        /// The key is resolved when the attribute object is constructed, and reflection constructs
        /// a new one on each GetCustomAttributes call. The text therefore follows the culture that
        /// is current at each lookup.
        /// </summary>
        public LocalizedDescriptionAttribute(string key)
            : base(Localize(key))
        {
        }
    }
}
