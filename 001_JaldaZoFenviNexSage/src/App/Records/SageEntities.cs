/*
 * Defines immutable generic record classes whose members are set once in the constructor and then
 * drive value equality, hashing and text output. Each class is sealed, so Equals matches only an
 * instance of the exact same closed generic type. Members are compared one by one with the default
 * comparer for their type argument. GetHashCode folds the members in declaration order, so equal
 * records always hash alike, which dictionaries and hash sets rely on.
 */
using VelvaTo.Core;
using System;
using System.Collections.Generic;
using System.Security.Policy;
using System.Text;


namespace App.Records
{
        /// <summary>
        /// Pairs a field identifier with its description, compared by content rather than by
        /// reference.
        /// </summary>
        internal sealed class ExtraFieldPair<Field,Value>
        {
        public ExtraFieldPair(Field field, Value label)
        {
            ExtraFieldID = field;
            Description= label;
        }


        public Field ExtraFieldID { get; }
        public Value Description { get; }


        /// <summary>
        /// Example: two separate ExtraFieldPair&lt;int,string&gt;(1, "a") instances are equal, but
        /// an ExtraFieldPair&lt;int,object&gt; holding the same values is not, because the as cast
        /// yields null. The reference check returns true early for the same instance, and a null
        /// argument gives false.
        /// </summary>
        public override bool Equals(System.Object value)
        {
            ExtraFieldPair<Field, Value> typedValue
                = value as ExtraFieldPair<Field, Value>;
            return this == typedValue
                || (typedValue != null
                    && EqualityComparer<Field>.Default.Equals(
                       ExtraFieldID, typedValue.ExtraFieldID)
                    && EqualityComparer<Value>.Default.Equals(
                       Description, typedValue.Description));
        }

        public override int GetHashCode()
        {
            // Starts from a fixed seed, multiplies by -1521134295 and adds the field hash, then
            // repeats the step for the description. Unchecked lets the products wrap instead of
            // throwing in a checked context, and swapping the two values changes the result.
            return unchecked(
                1231117765
                * -1521134295 + EqualityComparer<Field>.Default.GetHashCode(
                   ExtraFieldID)) * -1521134295
                + EqualityComparer<Value>.Default.GetHashCode(Description);
        }

        public override string ToString()
        {
            // The doubled braces in the verbatim string print as literal braces, so (5, "x")
            // yields { ExtraField=0x5, Description=0xx, }. A null member prints as nothing after
            // 0x, because the null-conditional call passes null to Format.
            return string.Format(
        @"{{ ExtraField=0x{0}, Description=0x{1}, }}",
                this.ExtraFieldID?.ToString(),
                this.Description?.ToString());
        }
    }

        /// <summary>
        /// Holds a name, email, phone and phone indicative, each typed by its own argument.
        /// </summary>
        internal sealed class ContactInfo<TName, TEmail, TPhone, TPhoneIndicative>
        {
            public ContactInfo(TName name, TEmail email, TPhone phone, TPhoneIndicative phoneIndicative)
            {
                this.name = name;
                this.email = email;
                this.phone = phone;
                this.phone_indicative = phoneIndicative;
            }

            public TName name { get; }
            public TEmail email { get; }
            public TPhone phone { get; }
            public TPhoneIndicative phone_indicative { get; }

            /// <summary>
            /// All four members must match under their own default comparers, and the check stops
            /// at the first difference.
            /// </summary>
            public override bool Equals(System.Object value)
            {
                ContactInfo<TName, TEmail, TPhone, TPhoneIndicative> typedValue
                    = value as ContactInfo<TName, TEmail, TPhone, TPhoneIndicative>;
                return this == typedValue
                    || (typedValue != null
                        && EqualityComparer<TName>.Default.Equals(name, typedValue.name)
                        && EqualityComparer<TEmail>.Default.Equals(email, typedValue.email)
                        && EqualityComparer<TPhone>.Default.Equals(phone, typedValue.phone)
                        && EqualityComparer<TPhoneIndicative>.Default.Equals(phone_indicative, typedValue.phone_indicative));
            }

            public override int GetHashCode()
            {
                // Each member adds one multiply-and-add round in declaration order, so equal
                // values placed in different members usually hash differently.
                return unchecked((((
                    389329182
                    * -1521134295 + EqualityComparer<TName>.Default.GetHashCode(name))
                    * -1521134295 + EqualityComparer<TEmail>.Default.GetHashCode(email))
                    * -1521134295 + EqualityComparer<TPhone>.Default.GetHashCode(phone))
                    * -1521134295 + EqualityComparer<TPhoneIndicative>.Default.GetHashCode(phone_indicative));
            }

            public override string ToString()
            {
                // The format text comes from StringDecoder by index and receives the four members
                // as {0} to {3}. A placeholder numbered above {3} in that text would make Format
                // throw FormatException.
                return string.Format(
                    StringDecoder.GetString(292),
                    this.name?.ToString(),
                    this.email?.ToString(),
                    this.phone?.ToString(),
                    this.phone_indicative?.ToString());
            }
        }

        /// <summary>
        /// Links a descriptive value with a transaction key, and both take part in equality and
        /// hashing.
        /// </summary>
        internal sealed class TransactionReference<TDescriptive, TTransactionKey>
        {
            public TransactionReference(TDescriptive descriptive, TTransactionKey transactionKey)
            {
                this.descriptive = descriptive;
                this.transaction_key = transactionKey;
            }

            public TDescriptive descriptive { get; }
            public TTransactionKey transaction_key { get; }

            public override bool Equals(System.Object value)
            {
                TransactionReference<TDescriptive, TTransactionKey> typedValue
                    = value as TransactionReference<TDescriptive, TTransactionKey>;
                return this == typedValue
                    || (typedValue != null
                        && EqualityComparer<TDescriptive>.Default.Equals(descriptive, typedValue.descriptive)
                        && EqualityComparer<TTransactionKey>.Default.Equals(transaction_key, typedValue.transaction_key));
            }

            public override int GetHashCode()
            {
                // Uses two rounds with its own seed, folding in the descriptive hash first and
                // then the key.
                return unchecked(
                    -911222086
                    * -1521134295 + EqualityComparer<TDescriptive>.Default.GetHashCode(descriptive))
                    * -1521134295 + EqualityComparer<TTransactionKey>.Default.GetHashCode(transaction_key);
            }

            public override string ToString()
            {
                // StringDecoder entry 426 supplies the text, with {0} for the descriptive value
                // and {1} for the key.
                return string.Format(
                    StringDecoder.GetString(426),
                    this.descriptive?.ToString(),
                    this.transaction_key?.ToString());
            }
        }

        /// <summary>
        /// Groups seven payment values, each with its own type argument, into one immutable record.
        /// </summary>
        internal sealed class PaymentRecord<TCurrency, TCustomer, TKey, TValue, TType, TMethod, TCapture>
        {
            public PaymentRecord(TCurrency currency, TCustomer customer, TKey key, TValue value, TType type, TMethod method, TCapture capture)
            {
                this.currency = currency;
                this.customer = customer;
                this.key = key;
                this.value = value;
                this.type = type;
                this.method = method;
                this.capture = capture;
            }

            public TCurrency currency { get; }
            public TCustomer customer { get; }
            public TKey key { get; }
            public TValue value { get; }
            public TType type { get; }
            public TMethod method { get; }
            public TCapture capture { get; }

            public override bool Equals(System.Object value)
            {
                PaymentRecord<TCurrency, TCustomer, TKey, TValue, TType, TMethod, TCapture> typedValue
                    = value as PaymentRecord<TCurrency, TCustomer, TKey, TValue, TType, TMethod, TCapture>;
                // Here the parameter named value hides the value property, so the property is read
                // through this.value. Without this, the argument object itself would be compared
                // against the other record's value.
                return this == typedValue
                    || (typedValue != null
                        && EqualityComparer<TCurrency>.Default.Equals(currency, typedValue.currency)
                        && EqualityComparer<TCustomer>.Default.Equals(customer, typedValue.customer)
                        && EqualityComparer<TKey>.Default.Equals(key, typedValue.key)
                        && EqualityComparer<TValue>.Default.Equals(this.value, typedValue.value)
                        && EqualityComparer<TType>.Default.Equals(type, typedValue.type)
                        && EqualityComparer<TMethod>.Default.Equals(method, typedValue.method)
                        && EqualityComparer<TCapture>.Default.Equals(capture, typedValue.capture));
            }

            public override int GetHashCode()
            {
                // Uses seven rounds, one per member in constructor order; here value names the
                // property, because no parameter hides it.
                return unchecked(((((((
                    971950280
                    * -1521134295 + EqualityComparer<TCurrency>.Default.GetHashCode(currency))
                    * -1521134295 + EqualityComparer<TCustomer>.Default.GetHashCode(customer))
                    * -1521134295 + EqualityComparer<TKey>.Default.GetHashCode(key))
                    * -1521134295 + EqualityComparer<TValue>.Default.GetHashCode(value))
                    * -1521134295 + EqualityComparer<TType>.Default.GetHashCode(type))
                    * -1521134295 + EqualityComparer<TMethod>.Default.GetHashCode(method))
                    * -1521134295 + EqualityComparer<TCapture>.Default.GetHashCode(capture));
            }

            public override string ToString()
            {
                // StringDecoder entry 88 supplies the text, which takes the members in constructor
                // order as {0} through {6}.
                return string.Format(
                    StringDecoder.GetString(88),
                    this.currency?.ToString(),
                    this.customer?.ToString(),
                    this.key?.ToString(),
                    this.value?.ToString(),
                    this.type?.ToString(),
                    this.method?.ToString(),
                    this.capture?.ToString());
            }
        }
    }
