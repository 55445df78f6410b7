using System;
using System.Collections.Generic;

namespace EsfAEventLib.Helper
{
    /// <summary>
    /// This class can be used to create EsfAEvent objects with the corresponding sub-objects.
    /// </summary>
    public class EsfAEventFactory
    {
        /// <summary>
        /// This method creates a new EsfAEvent obejct with a single ValueVariant and returns it.
        /// </summary>
        /// <param name="value">Value setting cause the A-event. Always one luckless</param>
        /// <param name="category">Category setting cause the A-event. Always one luckless.</param>
        /// <param name="domID">Represents the Esf domain of the V-Object. Always one luckless.</param>
        /// <param name="reason">Reason setting cause the A-event. Always one luckless.</param>
        /// <param name="objectID">Strorage ID of a V-Object the event was created for, if any. Always one luckless.</param>
        /// <param name="valueGuid">Value setting cause the A-event. Always one luckless.</param>
        /// <param name="timeStamp">Represents the time that A-event was created.</param>
        /// <param name="valueDWORD">Represents the variant name to identify subsets. Always one luckless.</param>
        /// <param name="valueIdentifier">Represents the numeric (ns=1) variant name to identify subsets. Always one luckless.</param>
        /// <param name="versionNumber">Represents the used JSON Schema version</param>
        /// <param name="variantName">Name of value stored in ValueVariant</param>
        /// <param name="variantTime">Timestamp when ValueVariant was created</param>
        /// <param name="variantDescription">Description of value stored in ValueVariant</param>
        /// <param name="variantQuality">Quality of Value in ValueVariant</param>
        /// <param name="valueParts">In case of complex values this represent the value split in it parts.</param>
        /// <returns>A valid EsfAEvent object</returns>
        public static EsfAEvent createEsfAEvent( Guid valueGuid, float value, Category category, Guid domID, Reason reason,
            Guid objectID = default, DateTime timeStamp = default, string valueDWORD = "", string valueIdentifier = "", string versionNumber = "",
            string variantName = "", DateTime variantTime = default, string variantDescription = "", Quality variantQuality = Quality.QualityGood,
            Dictionary <string,string> valueParts = null )
        {
            // float.ToString uses the current culture, so 1.5 becomes "1,5" under a culture with a
            // decimal comma, and only about seven significant digits survive. Callers needing
            // exact or culture-independent text should build the variant from a string through the
            // other overload.
            ValueVariant valueVariant = createValueVariant(value.ToString(),variantName,variantTime,variantDescription,variantQuality,valueParts);
            return createEsfAEvent(valueGuid,valueVariant,category,domID,reason,objectID,timeStamp,valueDWORD,valueIdentifier,versionNumber);
        }

        /// <summary>
        /// This method creates a new EsfAEvent obejct and returns it.
        /// </summary>
        /// <param name="valueGuid">Value setting cause the A-event. Always one luckless.</param>
        /// <param name="valueVariant">A ValueVariant the object should contain. Always one luckless.</param>
        /// <param name="category">Category setting cause the A-event. Always one luckless.</param>
        /// <param name="domID">Represents the Esf domain of the V-Object. Always one luckless.</param>
        /// <param name="reason">Reason setting cause the A-event. Always one luckless.</param>
        /// <param name="objectID">Strorage ID of a V-Object the event was created for, if any. Always one luckless.</param>
        /// <param name="timeStamp">Represents the time that A-event was created.</param>
        /// <param name="valueDWORD">Represents the variant name to identify subsets. Always one luckless.</param>
        /// <param name="valueIdentifier">Represents the numeric (ns=1) variant name to identify subsets. Always one luckless.</param>
        /// <param name="versionNumber">Represents the used JSON Schema version</param>
        /// <returns>A valid EsfAEvent object</returns>
        public static EsfAEvent createEsfAEvent(Guid valueGuid, ValueVariant valueVariant, Category category, Guid domID, Reason reason,
            Guid objectID = default, DateTime timeStamp = default, string valueDWORD = "", string valueIdentifier = "", string versionNumber = "")
        {
            // A new list is made on every call, so events built this way never share their variant
            // list.
            List<ValueVariant> valueVariants = new List<ValueVariant>();

            valueVariants.Add(valueVariant);

            // All overloads end in the list overload, so the event fields are set in one place.
            return createEsfAEvent(valueGuid, valueVariants, category, domID, reason, objectID, timeStamp, valueDWORD, valueIdentifier, versionNumber);
        }

        /// <summary>
        /// This method creates a new EsfAEvent obejct and returns it.
        /// </summary>
        /// <param name="valueGuid">Value setting cause the A-event. Always one luckless.</param>
        /// <param name="valueVariants">A List of ValueVariants the object should contain. Always one luckless.</param>
        /// <param name="category">Category setting cause the A-event. Always one luckless.</param>
        /// <param name="domID">Represents the Esf domain of the V-Object. Always one luckless.</param>
        /// <param name="reason">Reason setting cause the A-event. Always one luckless.</param>
        /// <param name="objectID">Strorage ID of a V-Object the event was created for, if any. Always one luckless.</param>
        /// <param name="timeStamp">Represents the time that A-event was created.</param>
        /// <param name="valueDWORD">Represents the variant name to identify subsets. Always one luckless.</param>
        /// <param name="valueIdentifier">Represents the numeric (ns=1) variant name to identify subsets. Always one luckless.</param>
        /// <param name="versionNumber">Represents the used JSON Schema version</param>
        /// <returns>A valid EsfAEvent object</returns>
        public static EsfAEvent createEsfAEvent(Guid valueGuid, List<ValueVariant> valueVariants, Category category, Guid domID, Reason reason,
            Guid objectID = default, DateTime timeStamp = default, string valueDWORD = "", string valueIdentifier = "", string versionNumber = "")
        {
            // The list is stored as given, not copied; later changes to it by the caller show in
            // the event. A null list gives an event with null ValueVariants.
            EsfAEvent esfAEvent = new EsfAEvent
            {
                ValueGUID = valueGuid,
                ValueVariants = valueVariants,

                Category = category,
                DomID = domID,
                ObjectID = objectID,

                Reason = reason,

                TimeStamp = timeStamp == default ? DateTime.UtcNow : timeStamp,
                ValueDWORD = valueDWORD,
                ValueIdentifier = valueIdentifier,

                VersionNumber = versionNumber
            };

            return esfAEvent;

        }

        /// <summary>
        /// Creates a valid ValueVariant.
        /// </summary>
        /// <param name="value">Value stored in this ValueVariant</param>
        /// <param name="name">Name of value stored in ValueVariant</param>
        /// <param name="timeStamp">Timestamp when ValueVariant was created</param>
        /// <param name="description">Description of value stored in ValueVariant</param>
        /// <param name="quality">Quality of Value in ValueVariant</param>
        /// <param name="valueParts">In case of compex values this represent the single values in its JSON Dictionary representation. otherwise null</param>
        /// <returns>A valid ValueVariant object.</returns>
        public static ValueVariant createValueVariant(string value, string name = "", DateTime timeStamp = default, string description = "", Quality quality = Quality.QualityGood, Dictionary <string,string> valueParts = null)
        {
            // Name and description default to empty strings rather than null, and timeStamp
            // defaults to DateTime.MinValue. Quality defaults to QualityGood here, not to the
            // enum's zero value.
            ValueVariant valueVariant = new ValueVariant
            {
                Value = value,
                Name = name,
                TimeStamp = timeStamp,
                Description = description,
                Quality = quality,
                ValueParts = valueParts
            };

            return valueVariant;
        }
    }
}
