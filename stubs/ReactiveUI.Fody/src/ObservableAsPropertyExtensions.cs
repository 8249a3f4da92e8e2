// Stand-in for ReactiveUI.Fody.Helpers (ReactiveUI.Fody): ToPropertyEx, which stores the helper in the field the weaver adds.
using System;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reflection;

namespace ReactiveUI.Fody.Helpers
{
    public static class ObservableAsPropertyExtensions
    {
        public static ObservableAsPropertyHelper<TRet> ToPropertyEx<TObj, TRet>(
            this IObservable<TRet> item,
            TObj viewModel,
            Expression<Func<TObj, TRet>> propertyExpression,
            TRet initialValue = default,
            bool deferSubscription = false,
            IScheduler scheduler = null)
            where TObj : ReactiveObject
        {
            var body = propertyExpression.Body;
            while (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }

            if (!(body is MemberExpression member) || !(member.Member is PropertyInfo property))
            {
                throw new ArgumentException("The expression must name a property of the view model.", nameof(propertyExpression));
            }

            var fieldName = "$" + property.Name;
            var field = property.DeclaringType.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
                ?? throw new ArgumentException($"{property.DeclaringType.FullName}.{property.Name} has no field {fieldName}: mark it [ObservableAsProperty] and weave its assembly.", nameof(propertyExpression));

            var helper = item.ToProperty(viewModel, property.Name, initialValue, true, scheduler);
            field.SetValue(viewModel, helper);
            if (!deferSubscription)
            {
                _ = helper.Value;
            }

            return helper;
        }
    }
}
