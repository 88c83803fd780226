/*
 * Loads request workflow states from the repository, either for a set of product ids or as one
 * pre-WIP state per process. Both public methods build a filter expression and pass it to
 * GetRequestStates, which ANDs it with fixed clauses that keep only request states of parent
 * workflows, then orders by numericPriority and caps the result at 1000.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class GetEntityStatesUseCase
    {
        private const string EntityTypeIsRequest = "entityType.name = 'request'";
        private const string IsInParentWorkflow = "workflow.parentworkflow = null";

        private readonly IRepository _repository;
        private readonly GetProductsUseCase _getProductsUseCase;

        public GetEntityStatesUseCase(IRepository repository, GetProductsUseCase getProductsUseCase)
        {
            _repository = repository;
            _getProductsUseCase = getProductsUseCase;
        }

        private async Task<IList<EntityState>> GetRequestStates(string where)
        {
            // Each non-empty clause is wrapped in parentheses before the and-join, so a caller's
            // or-expression keeps its grouping: where "a or b" becomes "(entityType.name =
            // 'request') and (workflow.parentworkflow = null) and (a or b)". A null or empty where
            // is dropped.
            var wheres = new[]
                {
                    EntityTypeIsRequest, IsInParentWorkflow, where
                }
                .Where(x => !string.IsNullOrEmpty(x))
                .Select(w => $"({w})");

            var query = new QueryParameters
            {
                Select = "{id,name,numericPriority,isInitial,isFinal,isPlanned,workflow:{process:{id: workflow.process.id}}}",
                Where = string.Join(" and ", wheres),
                OrderBy = "numericPriority",
                Take = 1000
            };
            return await _repository.GetAll<EntityState>(query);
        }

        public async Task<IList<EntityState>> GetRequestStatesForProducts(IList<int> productIds = null)
        {
            // A null list means every product returned by GetProductsUseCase. An empty list,
            // whether given or fetched, returns an empty array without querying.
            if (productIds == null)
            {
                var products = await _getProductsUseCase.Get();
                productIds = products.SelectValues(x => x.Id).ToArray();
            }

            if (!productIds.Any())
            {
                return new EntityState[0];
            }

            return await GetRequestStates("workflow.process.projects.Count(id in [{0}]) > 0".Fmt(string.Join(",", productIds)));
        }

        public async Task<Dictionary<int?, EntityState>> GetRequestPreWipState(IList<int> processes)
        {
            if (!processes.Any())
            {
                return new Dictionary<int?, EntityState>();
            }

            var states = await GetRequestStates($"(workflow.process.id in [{string.Join(",", processes)}])and(IsPlanned=true or IsInitial=true)");
            // For each process id, the single planned state wins, and the single initial state is
            // the fallback. Single and SingleOrDefault throw if a process has more than one
            // planned state, or has no planned state and not exactly one initial one. Processes
            // with no matching states get no key.
            return states
                .GroupBy(x => x.Workflow.Process.Id)
                .ToDictionary(x => x.Key,
                    x => x.SingleOrDefault(es => es.IsPlanned == true) ?? x.Single(es => es.IsInitial == true));
        }
    }
}
