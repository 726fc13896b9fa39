/*
 * Wraps EF's DbEntityValidationException so that Message lists each rejected entity with its
 * state, and each failing property with its current value and error text. The text is built once
 * in the constructor, and the same text is returned each time afterwards.
 */
using System;
using System.Data.Entity.Validation;
using System.Text;

public class FormattedDbEntityValidationException : Exception
{
    /// <summary>
    /// Formatted reads InnerException. The base constructor call has already set it by the time
    /// this body runs.
    /// </summary>
    public FormattedDbEntityValidationException(DbEntityValidationException innerException) : base(null, innerException) { message = Formatted; }

    // Made when thrown: a refused entity leaves the context after the failed save (EFCrudRepository.Add).
    private readonly string message;

    public override string Message => message;

    private string Formatted
    {
        get
        {
            DbEntityValidationException ex = InnerException as DbEntityValidationException;

            if (ex != null)
            {
                StringBuilder msg = new StringBuilder();

                msg.AppendLine();
                msg.AppendLine();
                foreach (DbEntityValidationResult validationResult in ex.EntityValidationErrors)
                {
                    msg.AppendLine(string.Format(@"- Entity of type ""{0}"" in state ""{1}"" has the following validation errors:",
                        validationResult.Entry.Entity.GetType().FullName, validationResult.Entry.State));

                    foreach (DbValidationError error in validationResult.ValidationErrors)
                    {
                        msg.AppendLine(string.Format(@"-- Property: ""{0}"", Value: ""{1}"", Error: ""{2}""",
                            error.PropertyName, validationResult.Entry.CurrentValues.GetValue<object>(error.PropertyName), error.ErrorMessage));
                    }
                }

                msg.AppendLine();

                return msg.ToString();
            }

            // Reached when the inner exception is not a DbEntityValidationException, for example
            // when it is null. In that case the default Exception message is used.
            return base.Message;
        }
    }
}
