/*
 * Turns a DataStoreFilter into a Firestore where-clause by first converting its value to a Java
 * object. Only bool, string and DateTime values can be converted, and anything else throws.
 */
using System;
using Firebase.Firestore;
using ScheduleUp.Services; 

namespace ScheduleUp.Droid.Extensions
{
    public static class FirestoreQueryExt
    {

        /// <summary>
        /// Returns a new narrowed query; a filter type not listed in the switch returns the query
        /// unchanged.
        /// </summary>
        public static Query applyDataStoreFilter(this Query query, DataStoreFilter filter)
        {
            // Checked before conversion, so a null value fails with the filter type in the message
            // instead of in toJavaObject.
            if(filter.Value == null)
            {
                throw new Exception("Null filter value for filter type " + (filter.Type?.ToString() ?? "null"));
            }
            // Throws for any value type other than bool, string or DateTime, so such filters never
            // reach the switch.
            var filterValue = filter.Value.toJavaObject();

            switch(filter.Type)
            {
                case DataStoreFilterType.eq:
                    query = query.WhereEqualTo(filter.FieldName, filterValue);
                    break;
                case DataStoreFilterType.gt:
                    query = query.WhereGreaterThan(filter.FieldName, filterValue);
                    break;
                case DataStoreFilterType.gte:
                    query = query.WhereGreaterThanOrEqualTo(filter.FieldName, filterValue);
                    break;
                case DataStoreFilterType.lt:
                    query = query.WhereLessThan(filter.FieldName, filterValue);
                    break;
                case DataStoreFilterType.lte:
                    query = query.WhereLessThanOrEqualTo(filter.FieldName, filterValue);
                    break;
            }

            return query;
        }

        /// <summary>
        /// Wraps the value in its Java counterpart. A null value matches no type pattern, so it
        /// also ends in the default exception.
        /// </summary>
        public static Java.Lang.Object toJavaObject(this object value)
        {
            switch (value)
            {
                case bool _:
                        var boolValue = (bool)value;
                        return new Java.Lang.Boolean(boolValue);
                case string _:
                        var stringValue = value as string;
                        return new Java.Lang.String(stringValue);

                case DateTime _:
                        var dateValue = (DateTime)value;
                        return dateValue.toJavaDate(); 
                default:
                    throw new Exception($"Cannot convert {value} to java type");
            }
        }
    }
}
