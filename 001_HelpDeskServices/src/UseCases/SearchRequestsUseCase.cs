/*
 * Searches requests by text, first through a search plugin and, if that fails, through a plain
 * filter on name and description. The plugin path parses project, entity-state and request-type
 * conditions out of the caller's Where string and posts a search command. It then fetches the hit
 * ids through the request use case, using the caller's ordering and paging. Any exception or empty
 * response on that path yields null, which switches to the fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Dto.Search;
using HelpDesk.Services.Interfaces.Network;
using Microsoft.Extensions.Logging;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class SearchRequestsUseCase
    {
        /// <summary>
        /// Sent as the only EntityTypeId value in every plugin search.
        /// </summary>
        private const string RequestEntityTypeId = "17";
        
        private readonly IEndpoint _endpoint;
        private readonly IApiUrls _apiUrls;
        private readonly GetRequestsUseCase _getRequestsUseCase;
        private readonly GetProductsUseCase _getProductsUseCase;
        private readonly ILogger _logger;
        
        /// <summary>
        /// Each pattern expects exactly one whitespace character around the operator, so
        /// "project.id = 12" matches but "project.id=12" does not.
        /// </summary>
        private const string ProductIdParameterRegex = @"project\.id\s\=\s(?<id>\d+)";
        private const string RequestTypeIdParameterRegex = @"requestType\.id\s\=\s(?<projectId>\d+)";
        private const string EntityStateIdParameterRegex = @"entityState\.id\sin\s\[(?<ids>[0-9\s\,]+)\]";
        
        public SearchRequestsUseCase(IEndpoint endpoint,
                                     GetRequestsUseCase getRequestsUseCase,
                                     IApiUrls apiUrls,
                                     GetProductsUseCase getProductsUseCase,
                                     ILoggerFactory loggerFactory)
        {
            _endpoint = endpoint;
            _getRequestsUseCase = getRequestsUseCase;
            _apiUrls = apiUrls;
            _getProductsUseCase = getProductsUseCase;
            _logger = loggerFactory.CreateLogger<SearchRequestsUseCase>();
        }

        public async Task<IList<Request>> SearchRequests(string searchString, QueryParameters parameters)
        {
            // A null result covers both a thrown exception and a response without data.
            var result = await TrySearch2(searchString, parameters);
            if (result == null)
            {
                _logger.LogInformation("Unable to perform Search2 command, fallback to rest filter");
                result = await SearchOrdinary(searchString, parameters);
            }

            return result;
        }

        private async Task<IList<Request>> TrySearch2(string searchString, QueryParameters parameters)
        {
            try
            {
                return await Search2(searchString, parameters);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Unable to perform Search2 command");
                return null;
            }
        }

        /// <summary>
        /// Only the project, entity-state and request-type parts of Where affect this path; any
        /// other condition in Where is not applied.
        /// </summary>
        private async Task<IList<Request>> Search2(string searchString, QueryParameters parameters)
        {
            var filters = await BuildFilters(parameters);
            
            var command = new Dto.Search.SearchCommand
            {
                SearchString = searchString,
                Filter = new AndFilter
                {
                    Filters = filters
                },
                Skip = 0,
                Take = 100
            };

            // At most 100 hits are requested, so the later fetch sees no more than 100 ids
            // whatever the caller's Take.
            var result = await _endpoint.Post<Dto.Search.SearchResult>(_apiUrls.SearchPluginUrl, command);
            var searchResult = result.Data;
            if (searchResult == null)
            {
                _logger.LogInformation($"Unable to retrieve Search2 results. Response code: {(int) result.StatusCode}, error: {result.RawContent}");
                return null;
            }
            
            _logger.LogInformation($"Search2 results: Engine search took {searchResult.DiagnosticInfo.EngineSearchTookInMs} ms, Command handling took {searchResult.DiagnosticInfo.CommandHandlingTookInMs} ms");
            
            var typeFilterExpression = GetRequestTypeFilter(parameters);
            
            var requestIds = searchResult.Hits.Select(e => e.Entity.Id.Value).ToArray();
            // With hits 5 and 9 and a Where containing "requestType.id = 3", the final filter is
            // "(id in [5,9] and requestType.id = 3)". With no type condition it is just "id in
            // [5,9]".
            string @where = $"id in [{string.Join(",", requestIds)}]";
            
            string finalFilter = string.IsNullOrWhiteSpace(typeFilterExpression) ? @where : $"({@where} and {typeFilterExpression})";

            return await GetRequests(parameters, finalFilter);
        }

        private async Task<IList<Request>> SearchOrdinary(string searchString, QueryParameters parameters)
        {
            // Single and double quotes are removed before the text is placed inside the quoted
            // Contains literals. For say "hi", the filter checks name and description for say hi,
            // joined with the caller's Where in parentheses.
            string preparedSearchString = Regex.Replace(searchString, "[\"']", string.Empty);
            string filter = $"({ parameters.Where}) and (name.Contains(\"{preparedSearchString}\") or description.Contains(\"{preparedSearchString}\"))";
            return await GetRequests(parameters, filter);
        }

        private async Task<IList<Request>> GetRequests(QueryParameters parameters, string where)
        {
            // Ordering and paging always come from the caller's parameters, whichever path built
            // the filter.
            return await _getRequestsUseCase.Get(where, parameters.OrderBy, parameters.Skip, parameters.Take);
        }

        private async Task<IList<IFilter>> BuildFilters(QueryParameters parameters)
        {
            int[] productIds;
            var filterForProcessMatch = Regex.Match(parameters.Where, ProductIdParameterRegex);
            if (filterForProcessMatch.Success)
            {
                // Only the first project condition found is used.
                productIds = new[] {int.Parse(filterForProcessMatch.Groups["id"].Value)};
            }
            else
            {
                // Without a project condition, every product id from the product use case is sent.
                var allProducts = await _getProductsUseCase.Get();
                productIds = allProducts.Select(p => p.Id.Value).ToArray();
            }

            var filters = new List<IFilter>
            {
                new ProjectFilter
                {
                    Ids = productIds
                },
                new ContainsFilter
                {
                    Field = "EntityTypeId",
                    Values = new[]{RequestEntityTypeId}
                }
            };

            var statesFilterMatch = Regex.Match(parameters.Where, EntityStateIdParameterRegex);
            if (statesFilterMatch.Success)
            {
                // For "entityState.id in [1, 2]" this yields the strings "1" and "2"; the ids stay
                // strings because ContainsFilter takes strings.
                var statesIds = statesFilterMatch.Groups["ids"].Value.Split(',').Select(id => id.Trim()).ToArray();
                filters.Add(new ContainsFilter
                {
                    Field = "EntityStateId",
                    Values = statesIds
                });
            }
            
            return filters;
        }

        private string GetRequestTypeFilter(QueryParameters parameters)
        {
            var typeFilterMatch = Regex.Match(parameters.Where, RequestTypeIdParameterRegex);
            if (typeFilterMatch.Success)
            {
                // Returns the whole matched text, such as "requestType.id = 3", for direct use in
                // the request filter.
                return typeFilterMatch.Value;
            }
            return null;
        }
    }
}
